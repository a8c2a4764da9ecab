/*
 * Records analytics events for level progress, level failure and booster use or clicks. Each
 * method wraps one value in a one-entry dictionary and passes it to Analytics.CustomEvent. Awake
 * publishes the instance in the static Instance. PostLevelFailed reads the level number from
 * LevelsManager.Instance, so both managers must have woken before it is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Posts progress and booster events to analytics.
/// </summary>
public class CP_Manager : MonoBehaviour
{
    public static CP_Manager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    public void PostLevel(int level)
    {
        Analytics.CustomEvent("level_reached", new Dictionary<string, object> { { "level", level } });
    }

    public void PostLevelFailed()
    {
        Analytics.CustomEvent("level_failed", new Dictionary<string, object> { { "level", LevelsManager.Instance.LevelNumber } });
    }

    public void PostUseBooster(string booster)
    {
        Analytics.CustomEvent("booster_used", new Dictionary<string, object> { { "booster", booster } });
    }

    public void PostBoosterClick(string booster)
    {
        Analytics.CustomEvent("booster_click", new Dictionary<string, object> { { "booster", booster } });
    }
}
