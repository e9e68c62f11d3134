/*
 * Keeps the player's persistent progress in a static PlayerData and stores it as JSON in one file
 * under the app's persistent data path. On Awake it loads that file or falls back to fresh
 * defaults, chooses the UI language and saves at once, so a save file exists after the first
 * start. Other classes read and change PlayerController.Data directly and call the static Save
 * when changes must persist.
 */
using System.Collections.Generic;
using System.IO;
using SmartLocalization;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake claims this field; later instances leave it unchanged but still
    /// reload Data.
    /// </summary>
    public static PlayerController PlayerInstance;
    public static PlayerData Data;

    void Awake()
    {
        if( PlayerInstance == null ) {
            PlayerInstance = this;
        }

        // A missing, malformed or null-decoding save falls back to defaults, and whatever the file
        // held is replaced at the next Save.
        if( Load() == false ) {
            Debug.Log( "Save Game Missing" );
            Data = new PlayerData();
        } else {
            Debug.Log( "Save Game Loaded" );
        }

        // A lang of -1, the default for new data, means no language is stored, so one is chosen
        // from the device language.
        if(Data.lang == -1)
        {
            //change language depending on system language
            if(Application.systemLanguage == SystemLanguage.English)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
            }
            else if(Application.systemLanguage == SystemLanguage.German)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
            }
            else if(Application.systemLanguage == SystemLanguage.French)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("fr");
            }
            else if(Application.systemLanguage == SystemLanguage.Spanish)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("es");
            }
            else if(Application.systemLanguage == SystemLanguage.Italian)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("it");
            }
            else
            {
                // For other system languages, the Android default locale string is checked: exact
                // pt_BR first, then the substrings de, fr, es and it in that order, and English
                // otherwise. Because this is substring matching, "de_AT" selects German.
                string sysLocale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>( "getDefault" ).Call<string>( "toString" );
                if(sysLocale.Equals("pt_BR"))
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("pt-BR");
                }
                else if(sysLocale.Contains("de"))
                {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
                } 
                else if(sysLocale.Contains("fr"))
                {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("fr");
                } 
                else if(sysLocale.Contains("es"))
                {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("es");
                }
                else if(sysLocale.Contains("it"))
                {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("it");
                }
                else
                {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
                } 
            }
        }
        else
        {
            // A stored lang is mapped to a locale through setLangByID.
            setLangByID(Data.lang);
        }
        // Saving here persists fresh defaults, so the next start loads them instead of recreating
        // them.
        Save();
    }

    /// <summary>
    /// Maps an ID to a locale: 0 en, 1 de, 2 pt-BR, 3 fr, 4 es, 5 it, and anything else en. It
    /// doesn't write langID into Data.lang; it only saves what Data already holds.
    /// </summary>
    public void setLangByID(int langID)
    {
        if(langID == 0)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
        }
        else if(langID == 1)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
        }
        else if(langID == 2) 
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("pt-BR");
        }
        else if(langID == 3)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("fr");
        }
        else if(langID == 4)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("es");
        }
        else if(langID == 5)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("it");
        }
        else 
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
        }
        Save();
    }
    
    public static void Save()
    {
        // Each call overwrites the whole save file with the current Data serialized by
        // JsonUtility.
        File.WriteAllText( Application.persistentDataPath + "/save.gd", JsonUtility.ToJson( Data ) );
    }

    public static bool Load()
    {
        if( File.Exists( Application.persistentDataPath + "/save.gd" ) ) {
            string json = File.ReadAllText( Application.persistentDataPath + "/save.gd" );

            // An ArgumentException from malformed JSON is reported as a failed load, and Data is
            // not assigned.
            try {
                PlayerController.Data = JsonUtility.FromJson<PlayerData>( json );
            } catch( System.ArgumentException ) {
                return false;
            }

            // Valid JSON can still decode to null, which also counts as a failed load.
            return PlayerController.Data != null;            
        }

        return false;
    }

    public List<AchievementsController.Achievement> getAchievements()
    {
        // Returns the live list, so changes made by the caller are written on the next Save.
        return Data.achievements;
    }


    [System.Serializable]
    public class PlayerData
    {
        public int coins;
        public int maxScore;

        public int runID;
        /// <summary>
        /// Lives start at level 1 and the other upgrades at 0; MenuWorldController subtracts 1 from
        /// the lives level when comparing it with the shop's step count.
        /// </summary>
        public int livesUpgradeLevel;
        public int doubleCoinsUpgradeLevel;
        public int immortalityUpgradeLevel;

        public List<AchievementsController.Achievement> achievements;
        public int achievementsLevel;

        public bool sounds;
        public int lang;
        
        public bool firstStart;

       
        public PlayerData()
        {
            coins = 0;
            maxScore = 0;
            runID = 0;
            livesUpgradeLevel = 1;
            doubleCoinsUpgradeLevel = 0; 
            immortalityUpgradeLevel = 0;
            achievements = AchievementsController.createAchievementList();
            achievementsLevel = 1;
            sounds = true;
            lang = -1;
            firstStart = true;
        }


        /// <summary>
        /// Copies every field from pd except the achievements, which are replaced by a fresh list
        /// from createAchievementList. The old list object is cleared first, so any other holder of
        /// it sees it empty. achievementsLevel is still taken from pd.
        /// </summary>
        public void insertResetValues( PlayerData pd )
        {
            coins = pd.coins;
            maxScore = pd.maxScore;
            runID = pd.runID;
            livesUpgradeLevel = pd.livesUpgradeLevel;
            doubleCoinsUpgradeLevel = pd.doubleCoinsUpgradeLevel;
            immortalityUpgradeLevel = pd.immortalityUpgradeLevel;
            achievements.Clear();
            achievements = AchievementsController.createAchievementList();
            achievementsLevel = pd.achievementsLevel;
            sounds = pd.sounds;
            lang = pd.lang;
            firstStart = pd.firstStart;
        }
   }
}
