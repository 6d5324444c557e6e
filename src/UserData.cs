/*
 * Account record for the signed-in user: token, profile, VIP status, study totals, purchase flags
 * and support contacts. Only Purchased holds logic.
 */
using System;

public class  UserData
{
    public bool nickname_changed = true;

	//uid
    public int uid;
    //授权token
	public string token;

    //登陆名
	public string username;

    public string nickname;

    public string avatar_url;

    public string sex;

    //接收测试更多词曲许可,1允许
    public int isReceive;

    public int isVIP;

    public int vipLevel;

    public string endTime;

    public string vip_lead;
    
    public int isReview;
    
    public string telphone;

    public bool guitar_purchased;
    
    public bool ukulele_purchased;
    
    public bool kalimba_purchased;

    private bool purchased;
    
    /// <summary>
    /// Computed on every read. It is true when any of the three purchase flags is set, so
    /// kalimba_purchased alone still gives true.
    /// </summary>
    public bool Purchased
    {
        get
        {
            bool purchased = guitar_purchased || ukulele_purchased || kalimba_purchased;
            return purchased;
        }
    }

    // 学习时长 单位：秒
    public int study_duration;

    //弹奏节拍
    public int played_beats;

    public string voiceUrl_A;
    public string voiceUrl_B;
    public string voiceUrl_C;
    public string voiceUrl_D;
    public string voiceUrl_E;
    public string voiceUrl_F;

    //vip客服微信号
    public String wechat_id;
    public String wechat_qrcode_url;
}
