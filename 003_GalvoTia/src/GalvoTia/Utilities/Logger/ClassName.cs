namespace GalvoTia.Utilities.Logger
{
    /// <summary>
    /// The name a class writes its log lines under.
    /// </summary>
    public class ClassName
    {
        private readonly string _name;

        public ClassName(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
