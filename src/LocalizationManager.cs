using UnityEngine;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// A delegate interface to language changes
/// </summary>
/// <param name="lang"></param>
public delegate void OnChangeLanguage (SystemLanguage lang);

/// <summary>
/// Imports and converts fields from a csv file to an internal container
/// </summary>
namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Loads a CSV of translations from streaming assets. Row 0 holds language ids, and field keys
    /// start at row 2.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        [SerializeField]
        private string langFile = "lang.csv";
        [SerializeField]
        private SystemLanguage[] langMatrix;

        //Builder constructs from this list the CSV and using indexer avoiding gc allocations
        /// <summary>
        /// T1: lane, T2: lang
        /// </summary>
        private string[][] list;
        /// <summary>
        /// For each column, the SystemLanguage value parsed from row 0.
        /// </summary>
        private int[] langColumn;

        private event OnChangeLanguage onChangeLanguage;

        private void Awake ()
        {
            InitLangFile();
        }

        private void InitLangFile ()
        {
            string filePath = Application.streamingAssetsPath + "/" + langFile;
            // Each line is parsed on its own, so a quoted field cannot span lines.
            if (File.Exists(filePath))
            {
                
                // A field in quotes may hold commas and doubled quotes
                list = File.ReadAllLines(filePath).Select(l => Regex.Matches(l, "(?<=^|,)(?:\"(?<q>(?:[^\"]|\"\")*)\"|[^,]*)").Cast<Match>()
                    .Select(m => m.Groups["q"].Success ? m.Groups["q"].Value.Replace("\"\"", "\"") : m.Value).ToArray()).ToArray();

                //Init Language columns
                langColumn = new int[list[0].Length];
                // Row 0 stores each language as the integer value of SystemLanguage.
                for (int i = 0; i < list[0].Length; i++)
                {
                    int value = -1;
                    int.TryParse(list[0][i], out value);
                    langColumn[i] = value;
                }
            }
        }

        /// <summary>
        /// Returns a field from a specific language using the field descriptor as key
        /// </summary>
        public string GetField(int key, SystemLanguage lang, bool showEmpty = true)
        {
            int langColumn = GetLangColumn(lang);

            // An unknown language logs an error and returns the NO-T! marker.
            if (langColumn != -1)
            {
                // Rows 0 and 1 hold no fields, so key 0 reads row 2 and key 5 reads row 7. With
                // showEmpty off, an empty cell yields the marker.
                if (!showEmpty && list[key+2][GetLangColumn(lang)] == string.Empty)
                {
                    return "NO-T!";
                }

                // Fields are always returned upper-cased.
                return list[key+2][GetLangColumn(lang)].ToUpper();
            }

            Debug.LogError("LocalizationManager: No tranlation for key " + key + " in " + lang);
            return "NO-T!";
        }

        public int GetLangColumn (SystemLanguage lang)
        {
            // The first column whose id matches wins. -1 means the language has no column.
            for (int l = 0; l < langColumn.Length; l++)
            {
                //If lang found in first row returns the column
                if (langColumn[l] == (int)(lang))
                {
                    return l;
                }
            }
            return -1;
        }

        public SystemLanguage GetLangByMatrixInd(int index)
        {
            return langMatrix[index];
        }

        public int GetLangByMatrixEnum(SystemLanguage lang)
        {
            // Returns the index of lang in langMatrix, or -1. GetLangByMatrixInd is the inverse.
            for (int i = 0; i < langMatrix.Length; i++)
            {
                if (langMatrix[i] == lang)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetCurrentLangByMatrix ()
        {
            return GetLangByMatrixEnum(API.Settings.GetGeneralConfig().GetLanguage());
        }

        private System.Collections.IEnumerator CheckUpdate ()
        {
            yield return null;
        }

        public void SetLanguage (SystemLanguage lang)
        {
            // Listeners are called only when the language actually changes.
            if (lang != API.Settings.GetGeneralConfig().GetLanguage())
            {
                API.Settings.GetGeneralConfig().SetLanguage(lang);
                if (onChangeLanguage != null)
                {
                    onChangeLanguage.Invoke(lang);
                }
            }
        }

        public void AddOnChangeLanguageListener (OnChangeLanguage listener)
        {
            this.onChangeLanguage += listener;
        }

        public void RemoveOnChangeLanguageListener (OnChangeLanguage listener)
        {
            this.onChangeLanguage -= listener;
        }
    }
}
