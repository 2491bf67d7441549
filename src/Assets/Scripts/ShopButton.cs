/*
 * Builds the tooltip text for one shop upgrade, adding a locked tag when its Button is not
 * interactable, and passes it to the ShopController on mouse-over.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour
{

    public string ItemName = "";
    public string ItemText = "";
    public string itemSubtext = "";
    public string itemCost = "";

    public int level;
    public int itemCostStep = 1000;

    public ShopController system;
    public Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
    }

    public string GetItemText()
    {
        string textOutput = "";

        if (button.interactable == false)
        {
            textOutput += "<b><color=#9999ff>[LOCKED]</color></b>\n";
        }

        textOutput += ItemText + "\n\n";
        textOutput += "<i>" + itemSubtext + "</i>\n";
        // The shown price is itemCostStep * (level + 1)^2; for example, step 1000 at level 1 gives
        // 4000. It matches the controller's charge only when itemCostStep equals that upgrade's
        // base of 1000 or 4000.
        textOutput += "<b>" + (itemCostStep * (int)(Mathf.Pow((level + 1), 2))).ToString() + " points</b>";

        return textOutput;
    }

    public void MouseOver()
    {
        system.updateMouseover(ItemName, GetItemText());
    }
}
