/*
 * Tracks, for each rewarded-ad type, the moment when that ad may next be offered, and keeps it in
 * PlayerPrefs between sessions. AdsLocalTimeManager.Initialized must run first. It builds one
 * LocalSaveAdsData per supported type from the saved text, and DeleteAll and OnDestroy work on the
 * list it fills. Each entry's Reset pushes its time forward by the cooldown and writes it back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LocalSaveAdsData
{
    /// <summary>
    /// Cooldown in seconds, applied by Reset.
    /// </summary>
    public const int COOL_TIME_BETWEEN_FREE_ADS = 300;
    /// <summary>
    /// Key template in which {0} takes the ad type's enum name, so each type has its own saved
    /// time.
    /// </summary>
    public const string PREF_DEFAULT_REMAINING_TO_WATCH_ADS = "PREF_TIME_REMAINING_TO_WATCH_ADS_{0}";

    /// <summary>
    /// 버튼 보이게 할 시간 -> 광고 봤음 -> 쿠키어드벤쳐 시간추가
    /// </summary>
    public DateTime dateTime;

    /// <summary>
    /// 보상형 광고 유형
    /// </summary>
    public CompensationAdsType compensationAdsType;

    public LocalSaveAdsData()
    {
    }

    /// <summary>
    /// If the current time is T, dateTime becomes T plus 300 seconds, and IsReady stays false until
    /// then. The "o" format writes the round-trip form that Initialized tries first when reading
    /// back.
    /// </summary>
    public void Reset()
    {
        dateTime = Extern.GetCurTime().AddSeconds(COOL_TIME_BETWEEN_FREE_ADS);

        PlayerPrefs.SetString(string.Format(PREF_DEFAULT_REMAINING_TO_WATCH_ADS, compensationAdsType.ToString()), dateTime.ToString("o"));
    }

    public bool IsReady()
    {
        // A remainder of zero or below means the cooldown has passed.
        int remainingTime = Extern.GetRemainderTimeFromSecond(dateTime);
        return remainingTime <= 0;
    }
}

public class AdsLocalTimeManager : SingletonObject<AdsLocalTimeManager>
{
    /// <summary>
    /// 저장된 광고 유형, 데이타
    /// </summary>
    public List<LocalSaveAdsData> localAdsDatas { get; private set; }

    public void Initialized()
    {
        localAdsDatas = new List<LocalSaveAdsData>();

        // Only the six listed types get an entry; every other enum value is skipped.
        foreach (CompensationAdsType type in Enum.GetValues(typeof(CompensationAdsType)))
        {
            switch (type)
            {
                case CompensationAdsType.AD_1001:
                case CompensationAdsType.AD_1002:
                case CompensationAdsType.AD_1003:

                case CompensationAdsType.AD_2001:
                case CompensationAdsType.AD_2002:
                case CompensationAdsType.AD_2003:

                    string key = string.Format(LocalSaveAdsData.PREF_DEFAULT_REMAINING_TO_WATCH_ADS, type.ToString());

                    // Saved in the round-trip form; older saves hold the text of the device's culture, and
                    // one that no longer reads counts as ready.
                    string saved = PlayerPrefs.GetString(key);
                    DateTime dtTime;
                    if (PlayerPrefs.HasKey(key) == false
                        || (DateTime.TryParseExact(saved, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dtTime) == false
                            && DateTime.TryParse(saved, out dtTime) == false))
                    {
                        // A missing or unreadable entry starts at the current time, so that ad
                        // type is ready at once.
                        dtTime = Extern.GetCurTime();
                    }

                    LocalSaveAdsData data = new LocalSaveAdsData()
                    {
                        compensationAdsType = type,
                        dateTime = dtTime,
                    };
                    localAdsDatas.Add(data);

                    break;
                default:
                    break;
            }
        }
        // Keeps the manager, and its list, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Deletes the saved keys for the same six types and empties the list without refilling it, so
    /// entries come back only when Initialized runs again.
    /// </summary>
    public void DeleteAll()
    {
        foreach (CompensationAdsType type in Enum.GetValues(typeof(CompensationAdsType)))
        {
            switch (type)
            {
                case CompensationAdsType.AD_1001:
                case CompensationAdsType.AD_1002:
                case CompensationAdsType.AD_1003:

                case CompensationAdsType.AD_2001:
                case CompensationAdsType.AD_2002:
                case CompensationAdsType.AD_2003:

                    string key = string.Format(LocalSaveAdsData.PREF_DEFAULT_REMAINING_TO_WATCH_ADS, type.ToString());
                    PlayerPrefs.DeleteKey(key);

                    break;
                default:
                    break;
            }
        }
        localAdsDatas.Clear();
    }

    private void OnDestroy()
    {
        localAdsDatas = null;
        // Writes pending PlayerPrefs changes, including those made by Reset, to storage.
        PlayerPrefs.Save();
    }
}
