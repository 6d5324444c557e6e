/*
 * Shows one goods entry. Awake finds four child Text labels, and assigning Data fills them from
 * the name, original_price, price and reminder fields.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using SimpleJSON;

public class OrderItem : MonoBehaviour {

    public int index;
    private Text name;//名字
    private Text rebate;//返利
    private Text price;//价格
    private Text date;//优惠时间
    public JSONNode data;

	void Awake () {
        Init();
	}

    void Init()
    {
        name = this.transform.Find("Panel/Icon/Text").GetComponent<Text>();
        rebate = this.transform.Find("Panel/Text/Rebate").GetComponent<Text>();
        price = this.transform.Find("Panel/Text").GetComponent<Text>();
        date = this.transform.Find("Panel/Icon/Text/Date").GetComponent<Text>();
    }
    public JSONNode Data
    {
        get
        {
            return data;
        }
        // Needs Awake to have run first, because the labels are found in Init.
        set
        {
            data = value;
            name.text = (string)data["name"];
            // Prices are divided by 100 before display. Example: 1990 shows as "¥19.9".
            rebate.text = "¥" + (double)data["original_price"]/100.0f;
            price.text = "¥" + (double)data["price"] / 100.0f;
            date.text = (string)data["reminder"];
        }
    }
}
