/// <summary>
/// Creates one T on the first read of instance, then returns that same object.
/// </summary>
public class Singleton<T> where T : class, new() {
    static T obj;

    public static T instance {
        get {
            if ( obj == null ) {
                obj = new T();
            }
            return obj;
        }
    }
}
