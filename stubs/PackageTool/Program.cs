// Stand-in for the packaging tool of the firmware build chain: RegParamCollect only reads the
// file version of its executable, which the project file sets.
class Program
{
    static void Main()
    {
        System.Console.WriteLine("package tool stand-in");
    }
}
