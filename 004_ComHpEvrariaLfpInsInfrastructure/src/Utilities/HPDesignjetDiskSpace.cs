using System;
using System.IO;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    /// <summary>
    /// A class that get the amount of total size and free space from the disk.
    /// </summary>
    public class HPDesignjetDiskSpace
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HPDesignjetDiskSpace"/> class.
        /// By default it takes the drive letter specified in the complete path specified on the env variable %ProgramFiles(x86)% (e.g. C:\Program Files (x86)).
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Designjet, Reviewed. It is OK")]
        public HPDesignjetDiskSpace()
        {
            string programFilesFolder = string.Empty;
            // A 64-bit process (pointer size 8) or a 32-bit process on 64-bit Windows
            // (PROCESSOR_ARCHITEW6432 set) means the OS is 64-bit, so the x86 Program Files folder
            // is chosen.
            if ((IntPtr.Size == 8) || (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                programFilesFolder = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            else
            {
                programFilesFolder = Environment.GetEnvironmentVariable("ProgramFiles");
            }

            // DriveInfo is first built from the full folder path and then rebuilt from its root
            // name, so the sizes are those of the drive holding the folder; a null or empty
            // variable makes this constructor throw.
            DriveInfo programFilesFolderDriveRoot = new DriveInfo(programFilesFolder);
            DriveInfo programFilesDrive = new DriveInfo(programFilesFolderDriveRoot.Name);

            // Both values are read once at construction, so later calls return this snapshot and
            // not live disk figures.
            this.FreeSpace = programFilesDrive.AvailableFreeSpace;
            this.TotalSize = programFilesDrive.TotalSize;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HPDesignjetDiskSpace"/> class.
        /// </summary>
        /// <param name="path">It is the path where the installation will copy the files.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Designjet, Reviewed. It is OK")]
        public HPDesignjetDiskSpace(string path)
        {
            // The path needs a drive letter or root; the drive is then reopened by its root name,
            // and a path with no valid drive throws here.
            DriveInfo folderDriveRoot = new DriveInfo(path);
            DriveInfo folderDrive = new DriveInfo(folderDriveRoot.Name);

            this.FreeSpace = folderDrive.AvailableFreeSpace;
            this.TotalSize = folderDrive.TotalSize;
        }

        /// <summary>
        /// Gets or sets the total size of the drive define.
        /// </summary>
        private long TotalSize { get; set; }

        /// <summary>
        /// Gets or sets the available free space of the drive define.
        /// </summary>
        private long FreeSpace { get; set; }

        /// <summary>
        /// get the amount of free space in a drive define in Bytes, KB, MB, GB, TB.
        /// </summary>
        /// <param name="units">Bytes, KB, MB, GB, TB.</param>
        /// <returns>get the amount of free space in the units passed as a parameter.</returns>
        public double GetFreeSpace(HPDesignjetDiskUnit units = HPDesignjetDiskUnit.Bytes)
        {
            // Each step divides by 1024, so units are binary: 5,368,709,120 bytes gives 5,242,880
            // KB, 5,120 MB and 5 GB.
            double convertedFreeSpace = -1;
            switch (units)
            {
                case HPDesignjetDiskUnit.Bytes:
                    convertedFreeSpace = this.FreeSpace;
                    break;
                case HPDesignjetDiskUnit.KB:
                    convertedFreeSpace = this.FreeSpace / 1024d;
                    break;
                case HPDesignjetDiskUnit.MB:
                    convertedFreeSpace = (this.FreeSpace / 1024d) / 1024d;
                    break;
                case HPDesignjetDiskUnit.GB:
                    convertedFreeSpace = ((this.FreeSpace / 1024d) / 1024d) / 1024d;
                    break;
                case HPDesignjetDiskUnit.TB:
                    convertedFreeSpace = (((this.FreeSpace / 1024d) / 1024d) / 1024d) / 1024d;
                    break;
                // Unknown unit values fall back to bytes rather than failing.
                default:
                    convertedFreeSpace = this.FreeSpace;
                    break;
            }

            return convertedFreeSpace;
        }

        /// <summary>
        /// get the amount of total size in a drive define in Bytes, KB, MB, GB, TB.
        /// </summary>
        /// <param name="units">Bytes, KB, MB, GB, TB.</param>
        /// <returns>get the amount of total size in the units passed as a parameter.</returns>
        public double GetTotalSize(HPDesignjetDiskUnit units = HPDesignjetDiskUnit.Bytes)
        {
            // This mirrors GetFreeSpace; for example a total of 1,099,511,627,776 bytes returns 1
            // in TB.
            double convertedTotalSize = 0;
            switch (units)
            {
                case HPDesignjetDiskUnit.Bytes:
                    convertedTotalSize = this.TotalSize;
                    break;
                case HPDesignjetDiskUnit.KB:
                    convertedTotalSize = this.TotalSize / 1024d;
                    break;
                case HPDesignjetDiskUnit.MB:
                    convertedTotalSize = (this.TotalSize / 1024d) / 1024d;
                    break;
                case HPDesignjetDiskUnit.GB:
                    convertedTotalSize = ((this.TotalSize / 1024d) / 1024d) / 1024d;
                    break;
                case HPDesignjetDiskUnit.TB:
                    convertedTotalSize = (((this.TotalSize / 1024d) / 1024d) / 1024d) / 1024d;
                    break;
                default:
                    convertedTotalSize = this.TotalSize;
                    break;
            }

            return convertedTotalSize;
        }
    }
}
