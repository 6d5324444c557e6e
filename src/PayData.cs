/*
 * Shared singleton that holds a course id, goods id and title.
 */
using UnityEngine;

public class PayData : Singleton<PayData> {
    public string course_id;
    public string goods_id;
    public string title;
}
