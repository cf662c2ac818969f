// The start: plays SoundBox from typed lines, one at a time, until the end of input.
namespace SoundBox.Example
{
    public static class Program
    {
        public static void Main()
        {
            var player = new Player();
            string line;
            while ((line = System.Console.ReadLine()) != null)
            {
                player.Read(line);
            }
        }
    }
}
