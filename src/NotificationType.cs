/// <summary>
/// What tapping a message does, by the message's link_type (-1 is handled apart as no link).
/// </summary>
public enum NotificationType
{
    NoAction = 0,
    WebPage = 1,
    Payment = 2
}
