/*
 * Plain data holder pairing a color string with a name string.
 */
namespace FenroRo.Converters
{
   public  class RandomObject
    {
        public string Color { get; set; }
        public string Name { get; set; }
    }
}
