/*
 * Looks up display text in one static dictionary that is built once, when the class is first used.
 * There is no other state and no call order, so GetString can be called from anywhere at any time.
 * An unknown key, or a null key, comes straight back to the caller, so a missing entry shows up on
 * screen as its raw key instead of throwing.
 */
using System.Collections.Generic;

namespace Lib.Controls
{
    /// <summary>
    /// The program's message strings by key. Only an English table exists; GetString returns the
    /// key itself for a key the table lacks.
    /// </summary>
    public static class LocalizationXamManager
    {
        /// <summary>Culture name of the strings GetString returns.</summary>
        public static string Language { get; } = "en-US";

        /// <summary>
        /// The collection initializer calls Add for each entry, so a repeated key throws while the
        /// class initialises and breaks every later use of the class. Lookups use the default
        /// case-sensitive comparer, so "page_SE" does not match "Page_SE".
        /// </summary>
        private static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            { "User_Message", "User Message" },
            { "Page_SE", "Save finished" },
            { "Page_LE", "Load finished" },
            { "Page_save", "Saving to device, please wait..." },
            { "Page_load", "Loading from device, please wait..." },
            { "MSGBOX_STD_C", "Save the settings to the device?" },
            { "MSGBOX_STD_T", "Save To Device" },
            { "MSGBOX_LFD_C", "Load the settings from the device?" },
            { "MSGBOX_LFD_T", "Load From Device" },
            { "MSGBOX_LTD_C", "Lock the device?" },
            { "MSGBOX_LTD_T", "Lock Device" },
            { "MSGBOX_PAGE_RESET_C", "Reset this page to its default settings?" },
            { "MSGBOX_PAGE_RESET_T", "Reset" },
            { "MSGBOX_IVC", "Invalid character: use ASCII (keyboard) characters only." },
            { "MSGBOX_EDN", "Please enter a device name." },
            { "MSGBOX_STS", "Saved successfully." },
            { "MSGLoadData", "Load the data? The current settings will be replaced." },
            { "MSGInvalidFilePreset", "The file is not a valid preset file." },
            { "MSGDanteData", "Send the data to the device over Dante?" },
            { "Data_requestRetry", "Requesting data failed, retrying..." },
            { "Data_uploadRetry", "Uploading data failed, retrying..." },
            { "No_Zone_select", "No zone selected" },
            { "RVC100Name", "RVC100" },
            { "Program_is_busy_now_Please_wait_a_moment", "The program is busy now. Please wait a moment." },
        };

        public static string GetString(string key)
        {
            string text;
            // The null check comes first because TryGetValue throws on a null key; a null key
            // returns null. For example, "Page_SE" gives "Save finished", while "Page_XX" gives
            // back "Page_XX".
            return key != null && English.TryGetValue(key, out text) ? text : key;
        }
    }
}
