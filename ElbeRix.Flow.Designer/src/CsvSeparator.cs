/*
 * Pairs a separator character with a name, both fixed by the constructor and read-only afterwards.
 */
namespace ElbeRix.Flow.Designer
{
  public class CsvSeparator
  {
    public char Separator { get; private set; }
    public string Name { get; private set; }

    public CsvSeparator(char separator, string name)
    {
      this.Separator = separator;
      this.Name = name;
    }
  }
}
