/// <summary>
/// The mode of NativeBridgeHelper.OpenURL: 0 opens the URL in the external browser.
/// </summary>
public enum NativeURLOpenType
{
    WebBrowser = 0
}
