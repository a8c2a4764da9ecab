/*
 * Shows on this object's Text the price that UnityIAP gives for PriceName.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPrice_Btn : MonoBehaviour
{

    public string PriceName;

    private void Start()
    {
        this.GetComponent<Text>().text = UnityIAP.Instance.GetPrice(PriceName);
    }

}
