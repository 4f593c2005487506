/*
 * Declares a stringify contract with optional indentation and the variant kinds a JSON value
 * takes.
 */
namespace MiteRa.JSON
{
    public interface IJSONSerializable
    {
        string Stringify(bool indent = false, int level = 0, char padCharacter = '\t');
    }

    public enum JSONVariantType
    {
        Null, Boolean, Number, String, Array, Object
    }
}
