/*
 * Handles the booster shop and gold: Init reads the stored gold and lights the marker child of
 * each booster button whose flag is set. Each Buy… method toggles its PlayerPrefs flag (Fireball,
 * Paddle or Limit), charging gold when turning it on and refunding when turning it off. It opens
 * the store panel when gold is short. GameManager reads these flags at level start. Buy(string)
 * forwards a gold pack purchase to UnityIAP.
 */
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _IapStore;

    [SerializeField]
    private GameObject fireballBoost;

    [SerializeField]
    private GameObject paddleBoost;

    [SerializeField]
    private GameObject movesBoost;

    private int _gold;
    /// <summary>
    /// When false, the buttons show stored flags only after Init is called.
    /// </summary>
    [SerializeField] private bool _initOnStart;
    private void Start()
    {
        if (_initOnStart)
        {
            Init();
        }
    }

    public void Init()
    {
        _gold = PlayerPrefs.GetInt("Gold");

        // The first child of each booster button marks it as selected.
        if (PlayerPrefs.GetInt("Fireball") == 1)
        {
            fireballBoost.transform.GetChild(0).gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("Paddle") == 1)
        {
            paddleBoost.transform.GetChild(0).gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("Limit") == 1)
        {
            movesBoost.transform.GetChild(0).gameObject.SetActive(true);
        }       
    }

    public void OpenCloseIAP()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        if (_IapStore.active)
        {
            _IapStore.SetActive(false);
        }
        else
        {
            _IapStore.SetActive(true);
        }
    }

    /// <summary>
    /// Matches the pack by its price text; any other string does nothing.
    /// </summary>
    public void Buy(string price)
    {
        switch (price)
        {
            case "12":
                UnityIAP.Instance.Buy12Gold();
                break;
            case "39":
                UnityIAP.Instance.Buy39Gold();
                break;
            case "125":
                UnityIAP.Instance.Buy125Gold();
                break;
            case "250":
                UnityIAP.Instance.Buy250Gold();
                break;
            case "720":
                UnityIAP.Instance.Buy720Gold();
                break;
        }
    }

    /// <summary>
    /// A toggle. With Gold 10, buying sets the flag and leaves 4, and a second press clears it and
    /// returns 10. With less than 6 gold, the store opens instead. The check reads stored gold, not
    /// _gold.
    /// </summary>
    public void BuyFireball(GameObject btn)
    {
        if (PlayerPrefs.GetInt("Fireball") == 0)
        {
            if (PlayerPrefs.GetInt("Gold") >= 6)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayBuyBoost();
                }
                btn.transform.GetChild(0).gameObject.SetActive(true);
                PlayerPrefs.SetInt("Fireball", 1);
                UpdateGold(-6);
                if(CP_Manager.Instance != null)
                {
                    CP_Manager.Instance.PostBoosterClick("Fireball");
                }
                print("Ball buy");
            }
            else
            {
                _IapStore.SetActive(true);
            }
        } else
        {
            btn.transform.GetChild(0).gameObject.SetActive(false);
            PlayerPrefs.SetInt("Fireball", 0);
            UpdateGold(6);
        }
    }

    /// <summary>
    /// Same toggle as BuyFireball, at a cost of 3 gold.
    /// </summary>
    public void BuyPaddle(GameObject btn)
    {
        if (PlayerPrefs.GetInt("Paddle") == 0)
        {
            if (PlayerPrefs.GetInt("Gold") >= 3)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayBuyBoost();
                }
                btn.transform.GetChild(0).gameObject.SetActive(true);
                PlayerPrefs.SetInt("Paddle", 1);
                UpdateGold(-3);
                if (CP_Manager.Instance != null)
                {
                    CP_Manager.Instance.PostBoosterClick("Paddle");
                }
            }
            else
            {
                _IapStore.SetActive(true);
            }
        }
        else
        {
            btn.transform.GetChild(0).gameObject.SetActive(false);
            PlayerPrefs.SetInt("Paddle", 0);
            UpdateGold(3);
        }
    }

    /// <summary>
    /// Same toggle as BuyFireball, at a cost of 6 gold; the Limit flag adds 10 moves at the next
    /// level start.
    /// </summary>
    public void BuyLimits(GameObject btn)
    {
        if (PlayerPrefs.GetInt("Limit") == 0)
        {
            if (PlayerPrefs.GetInt("Gold") >= 6)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayBuyBoost();
                }
                btn.transform.GetChild(0).gameObject.SetActive(true);
                PlayerPrefs.SetInt("Limit", 1);
                UpdateGold(-6);
                if (CP_Manager.Instance != null)
                {
                    CP_Manager.Instance.PostBoosterClick("Limit");
                }
            }
            else
            {
                _IapStore.SetActive(true);
            }
        }
        else
        {
            btn.transform.GetChild(0).gameObject.SetActive(false);
            PlayerPrefs.SetInt("Limit", 0);
            UpdateGold(6);
        }
    }


    /// <summary>
    /// A negative sum charges and a positive sum refunds. The balance has no floor here, so the
    /// callers check it before charging.
    /// </summary>
    public void UpdateGold(int sum)
    {
        PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + sum);
        _gold += sum;
    }
}
