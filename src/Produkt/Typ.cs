/*
 * Pairs a display name with an integer code, both set by the constructor; converting an instance
 * to string yields the name.
 */
namespace Belsavia.Produkt
{
    class Typ
    {

        private string _name;

        public int Code;

        public string Name { get { return _name; } set { _name = value; } }

        public Typ(string Name, int Code)
        {
            this.Name = Name;
            this.Code = Code;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
