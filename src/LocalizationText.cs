/*
 * Fills a UI Text from a format string whose {n} placeholders are replaced with localization
 * fields for the current language. OnPostProcess parses the format once into placeholder strings
 * and numeric ids and stores them serialized. UpdateTextField rebuilds the text from them at
 * Start, and again on each language change through the listener that Awake adds and OnDestroy
 * removes.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvitec.Toolset.PostProcessor;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Pulls fildes from the LocalizationManager and sets them in a Text Component
/// </summary>
namespace Alvitec.FarLoneSails
{
    public class LocalizationText : PostProcessBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private Text textField;
        [SerializeField]
        private string format;
        [SerializeField]
        private bool showEmpty;

        /// <summary>
        /// Parallel arrays: entry i pairs a placeholder such as {12} with the field id 12.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private string[] regexResultsStrings;
        [SerializeField]
        [HideInInspector]
        private int[] regexResultsFieldIds;

        private StringBuilder sb;

        private void Awake()
        {
            API.LocalizationManager.AddOnChangeLanguageListener(OnChangeLanguage);
        }

        private void Start()
        {
            UpdateTextField();
        }

        private void OnDestroy()
        {
            if (API.LocalizationManager != null)
            {
                API.LocalizationManager.RemoveOnChangeLanguageListener(OnChangeLanguage);
            }
        }

        private void OnChangeLanguage(SystemLanguage lang)
        {
            UpdateTextField();
        }

        private void UpdateTextField()
        {
            // With an empty format the text is left untouched.
            if (format == string.Empty) return;

            SystemLanguage language = API.Settings.GetGeneralConfig().GetLanguage();

            if (sb == null)
            {
                sb = new StringBuilder();
            }
            else
            {
                // One builder is reused across updates, so each refresh only clears it.
                sb.Length = 0;
            }

            sb.Append(format);

            //Replace newlines tags \n with code \n
            sb.Replace("\\n", "\n");

            for (int i = 0; i < regexResultsStrings.Length; i++)
            {
                // Each placeholder is replaced wherever it occurs. When showEmpty is false, an
                // empty translation comes back as NO-T!.
                sb.Replace(regexResultsStrings[i], API.LocalizationManager.GetField(regexResultsFieldIds[i], language, showEmpty));
            }

            textField.text = sb.ToString();
        }

        public override void OnPostProcess()
        {
            //First parse the format into regexResultsStrings and -Ids
            MatchCollection regexResults = Regex.Matches(format, @"\{(\d+)\}");
            regexResultsStrings = new string[regexResults.Count];
            regexResultsFieldIds = new int[regexResults.Count];
            for (int i = 0; i < regexResults.Count; i++)
            {
                regexResultsStrings[i] = regexResults[i].Value;
                // Group 1 matches digits only, so the conversion fails only on numbers beyond the
                // int range.
                regexResultsFieldIds[i] = System.Convert.ToInt32(regexResults[i].Groups[1].Value);
            }
        }
    }
}
