/*
 * Checks PersistanceService's life cycle in one temporary folder. A new service starts with empty
 * state, UpdateState reports whether anything changed, and a new instance reloads a saved state
 * only for profiles whose local file exists.
 */
using IccSyncCommon.Models;
using IccSyncCommon.Services;
using IccSyncCommonModels.Models;
using IccSyncService.Contracts;
using IccSyncService.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace IccSync.Tests
{
    public class PersistanceServiceTests
    {
        [Fact]
        public void StateIsMergedByRevisionSavedAndReloadedForProfilesStillOnDisk()
        {
            string root = Path.Combine(Path.GetTempPath(), "IccSync.Tests." + Guid.NewGuid().ToString("N"));
            string colorFolder = Directory.CreateDirectory(Path.Combine(root, "color")).FullName;
            IOptions<AppConstants> constants = Options.Create(new AppConstants
            {
                PersistanceFilePath = Path.Combine(root, "state", "IccProfiles.xml"),
                IccPath = colorFolder,
                IccProfileExtension = ".icc"
            });
            // Builds an Icc for queue Q whose local path is colorFolder/Q_<name>.icc, for example
            // Q_Glossy.icc.
            Func<string, string, Icc> icc = (name, revision) => new Icc(name, "Q", new CommonProfile { Name = name, MediaRevision = revision },
                Path.Combine(colorFolder, "Q_" + name + ".icc"));
            try
            {
                PersistanceService first = new PersistanceService(new FileService(), constants, NullLogger<IPersistanceService>.Instance);
                Assert.Empty(first.GetLastState());
                // Constructing the service is enough to create the state folder.
                Assert.True(Directory.Exists(Path.Combine(root, "state")));

                Assert.True(first.UpdateState(new[] { icc("Glossy", "1"), icc("Matte", "1") }));
                // Glossy at the same revision counts as no change, even though Matte is missing
                // from this list.
                Assert.False(first.UpdateState(new[] { icc("Glossy", "1") }));
                // A new revision of a known profile counts as a change.
                Assert.True(first.UpdateState(new[] { icc("Glossy", "2") }));
                Assert.True(first.SaveCurrentState());

                // Only Glossy gets a local file, so Matte, which is in the saved state, has none.
                File.WriteAllText(icc("Glossy", "2").IccLocalPath, "glossy");
                PersistanceService next = new PersistanceService(new FileService(), constants, NullLogger<IPersistanceService>.Instance);
                // Matte is dropped on reload; the comparison uses Icc's own equality, since these
                // are new instances.
                Assert.Equal(new[] { icc("Glossy", "2") }, next.GetLastState());
            }
            finally
            {
                // The finally block runs even if an assertion fails, so the state and colour
                // folders are always removed.
                Directory.Delete(root, true);
            }
        }
    }
}
