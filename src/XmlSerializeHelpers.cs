/*
 * Turns an object (a World for the save file and the level converter) into XML text and back with
 * XmlSerializer. The world item record classes listed by ExtraTypes are passed along, so the
 * world's items keep their own class through the round trip.
 */
using System.IO;
using System.Xml.Serialization;

public static class XmlSerializeHelpers
{
    public static string Serialize<T>(T value)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T), ExtraTypes.GetExtraTypes());
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, value);
            return writer.ToString();
        }
    }

    public static T Deserialize<T>(string xml)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T), ExtraTypes.GetExtraTypes());
        using (StringReader reader = new StringReader(xml))
        {
            return (T)serializer.Deserialize(reader);
        }
    }
}
