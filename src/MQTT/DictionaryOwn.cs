/*
 * Holds one key paired with a value of any type.
 */
namespace Services.MQTT
{
    public class DictionaryOwn
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }
}
