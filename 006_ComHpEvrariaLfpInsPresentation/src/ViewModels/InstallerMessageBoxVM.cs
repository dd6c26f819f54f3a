/*
 * Holds the content of one message box and derives from ButtonType which buttons show and what
 * they read. Call LoadComponentsMessageBox before each showing, because it also clears the
 * previous answer. Accept records a positive answer in Yes or Ok, depending on the button set.
 */
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Properties;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// The message box's text and buttons, and the user's answer: Yes for the Yes and Continue
    /// buttons, Ok for the OK button.
    /// </summary>
    public class InstallerMessageBoxVM
    {
        public string Message { get; private set; }

        public string Title { get; private set; }

        public HPDIIMessageBoxType Type { get; private set; }

        public HPDIIButtonBoxType ButtonType { get; private set; }

        public bool Yes { get; set; }

        public bool Ok { get; set; }

        /// <summary>
        /// Cancel and Close sets show only the negative button, Ok shows only the positive one, and
        /// every other set shows both.
        /// </summary>
        public bool HasPositiveButton => ButtonType != HPDIIButtonBoxType.Cancel && ButtonType != HPDIIButtonBoxType.Close;

        public bool HasNegativeButton => ButtonType != HPDIIButtonBoxType.Ok;

        /// <summary>
        /// Ok reads OK, ContinueCancel reads Continue, and any other set reads Yes.
        /// </summary>
        public string PositiveText => ButtonType == HPDIIButtonBoxType.Ok ? Resources.litOKUppercase : ButtonType == HPDIIButtonBoxType.ContinueCancel ? Resources.litContinue : Resources.litYes;

        /// <summary>
        /// YesNo reads No, Close reads Close, and any other set reads Cancel.
        /// </summary>
        public string NegativeText => ButtonType == HPDIIButtonBoxType.YesNo ? Resources.litNo : ButtonType == HPDIIButtonBoxType.Close ? Resources.litClose : Resources.litCancel;

        public void LoadComponentsMessageBox(string message, string title, HPDIIMessageBoxType type, HPDIIButtonBoxType buttonType)
        {
            Message = message;
            Title = title;
            Type = type;
            ButtonType = buttonType;
            // Cleared so that an answer given to an earlier box is not read as the answer to this
            // one.
            Yes = false;
            Ok = false;
        }

        /// <summary>
        /// The answer of the positive button.
        /// </summary>
        public void Accept()
        {
            if (ButtonType == HPDIIButtonBoxType.Ok)
            {
                Ok = true;
            }
            else
            {
                Yes = true;
            }
        }
    }
}
