/*
 * Two property-only classes: DataNewProdukt carries one string, NewProdukt carries five strings
 * and two ints; neither has methods or checks.
 */
namespace Belsavia.Communication
{
    class DataNewProdukt
    {
        public string mck { get; set; }
    }
    class NewProdukt
    {
        public string serial { get; set; }
        public string key { get; set; }
        public string phone_mac { get; set; }
        public string phone_model { get; set; }
        public string time { get; set; }
        public int belsavia { get; set; }
        public int typ { get; set; }
    }

}
