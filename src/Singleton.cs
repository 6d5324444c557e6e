/*
 * Plain lazy singleton for classes that are not components. The instance is built with new T() on
 * first access, so X.Instance and Singleton<X>.Instance are the same object.
 */
public class Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}
