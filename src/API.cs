using UnityEngine;

namespace Alvitec.FarLoneSails {
    /// <summary>
    ///     API wrapper class for the game; exposing all manager classes.
    /// </summary>
    public static class API {
        /// <summary>
        /// Cached lookups. The properties compare with Unity's overloaded null check, so a
        /// destroyed cached object counts as null and is searched for again on the next access.
        /// </summary>
        private static Logic _logicInstance;
        private static Debugger _debuggerInstance;
        private static Settings _settingsInstance;
        private static AnalyticManager _analyticManagerInstance;
        private static SceneManager _sceneManagerInstance;
        private static SaveGame.SaveManager _saveManagerInstance;
        private static AchievementManager _achievementManagerInstance;
        private static LocalizationManager _localizationManagerInstance;
        private static UIManager _uiManagerInstance;
        private static WeatherSystem _weatherSystemInstance;
        private static SoundManager _soundManagerInstance;
        private static CameraEngine _cameraEngineInstance;
        private static Vehicle _vehicleInstance;
        private static Character _characternstance;

        /// <summary>
        /// Fetch a T type object instance in the Editor as well
        /// as in the Runtime.
        /// 
        /// NOTE: only works if the object is in the scene,
        ///       and the object passed is the instance of the object not a component
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>instance</returns>
        private static T FindSingleInstance<T>() where T : Object {
            // in the editor we can only use the 
            // countom implementation otherwise we
            // miss some managers
            if (Application.isEditor) {
                var instance = Object.FindObjectsOfType(typeof(T)) as T[];
                // When nothing is found the property stores null, so every later access searches
                // the scene again until the object exists.
                if (instance.Length == 0) {
                    return null;
                } if (instance.Length > 1) {
                    // Exactly one instance per type is the rule. A second one is an error, not a
                    // fallback.
                    throw new System.Exception($"API: there is more than one {typeof(T)} in the scene!");
                } if (instance[0] is T) {
                    return instance[0];
                } 
                
                throw new System.Exception($"API: there is a type mismatch with {typeof(T)}!");
            }

            // At runtime only the first instance found is returned, and duplicates are not
            // detected.
            return Object.FindObjectOfType(typeof(T)) as T;
        }

        /// <summary>
        ///     Returns the Logic instance.
        /// </summary>
        public static Logic Logic => _logicInstance != null ? _logicInstance : (_logicInstance = FindSingleInstance<Logic>());

        /// <summary>
        ///     Returns the Debugger instance.
        /// </summary>
        public static Debugger Debugger =>
            _debuggerInstance != null ? _debuggerInstance : (_debuggerInstance = FindSingleInstance<Debugger>());

        /// <summary>
        ///     Returns the Settings instance.
        /// </summary>
        public static Settings Settings => _settingsInstance != null ? _settingsInstance : (_settingsInstance = FindSingleInstance<Settings>());

        /// <summary>
        ///     Returns the AnalyticManager instance.
        /// </summary>
        public static AnalyticManager AnalyticManager =>
            _analyticManagerInstance != null ? _analyticManagerInstance : (_analyticManagerInstance = FindSingleInstance<AnalyticManager>());

        /// <summary>
        ///     Returns the SceneManager instance.
        /// </summary>
        public static SceneManager SceneManager =>
            _sceneManagerInstance != null ? _sceneManagerInstance : (_sceneManagerInstance = FindSingleInstance<SceneManager>());

        /// <summary>
        ///     Returns the SaveManager instance.
        /// </summary>
        public static SaveGame.SaveManager SaveManager =>
            _saveManagerInstance != null ? _saveManagerInstance : (_saveManagerInstance = FindSingleInstance<SaveGame.SaveManager>());

        /// <summary>
        ///     Returns the AchievementManager instance.
        /// </summary>
        public static AchievementManager AchievementManager =>
            _achievementManagerInstance != null ? _achievementManagerInstance : (_achievementManagerInstance = FindSingleInstance<AchievementManager>());

        /// <summary>
        ///     Returns the LocalizationManager instance.
        /// </summary>
        public static LocalizationManager LocalizationManager =>
            _localizationManagerInstance != null ? _localizationManagerInstance : (_localizationManagerInstance = FindSingleInstance<LocalizationManager>());

        /// <summary>
        ///     Returns the UIManager instance.
        /// </summary>
        public static UIManager UIManager =>
            _uiManagerInstance != null ? _uiManagerInstance : (_uiManagerInstance = FindSingleInstance<UIManager>());

        /// <summary>
        ///     Returns the WeatherSystem instance.
        /// </summary>
        public static WeatherSystem WeatherSystem =>
            _weatherSystemInstance != null ? _weatherSystemInstance : (_weatherSystemInstance = FindSingleInstance<WeatherSystem>());

        /// <summary>
        ///     Returns the SoundManager instance.
        /// </summary>
        public static SoundManager SoundManager =>
            _soundManagerInstance != null ? _soundManagerInstance : (_soundManagerInstance = FindSingleInstance<SoundManager>());

        /// <summary>
        ///     Returns the CameraEngine instance.
        /// </summary>
        public static CameraEngine CameraEngine =>
            _cameraEngineInstance != null ? _cameraEngineInstance : (_cameraEngineInstance = FindSingleInstance<CameraEngine>());

        /// <summary>
        ///     Returns the Vehicle instance.
        /// </summary>
        public static Vehicle Vehicle => _vehicleInstance != null ? _vehicleInstance : (_vehicleInstance = FindSingleInstance<Vehicle>());

        /// <summary>
        ///     Returns the Character instance.
        /// </summary>
        public static Character Character => _characternstance != null ? _characternstance : (_characternstance = FindSingleInstance<Character>());

        /// <summary>
        /// NOTE: useful to prewarm the references
        /// </summary>
        public static bool PrewarmReferences() {
            // The single '&' is deliberate: it does not short-circuit, so every property is read
            // and cached even after an earlier one came back missing.
            if ((bool)Debugger &
                (bool)Settings &
                (bool)AnalyticManager &
                (bool)SceneManager &
                (bool)SaveManager &
                (bool)AchievementManager &
                (bool)LocalizationManager &
                (bool)UIManager &
                (bool)WeatherSystem &
                (bool)SoundManager &
                (bool)CameraEngine &
                (bool)Vehicle &
                (bool)Character) {
                return true;
            }

            // False if any one of the thirteen is absent. The ones that were found stay cached.
            return false;
        }
    }
}
