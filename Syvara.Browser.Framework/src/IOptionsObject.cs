namespace Syvara.Browser.Framework
{
    // A tree of named settings that the host keeps; a missing value reads as the given default.
    public interface IOptionsObject
    {
        // True for a value or a child object of that name.
        bool HasValue(string name);

        // The child object of that name, made when it does not exist yet.
        IOptionsObject GetObject(string name);

        T GetValue<T>(string name, T defaultValue);

        void SetValue<T>(string name, T value);
    }
}
