/*
 * Accumulates text in a StringBuilder. Its AppendLine variants end each line with
 * HTML.LineBreakTag rather than a newline.
 */
using System.Text;
using Utilities.Constants;

namespace Utilities.StringBuilders
{
  public class HTMLStringBuilder
  {
    private StringBuilder m_StringBuilder = new StringBuilder();

    public HTMLStringBuilder()
    {
      
    }

    public void Append(string text)
    {
      m_StringBuilder.Append(text);
    }

    public void AppendLine(string text)
    {
      // The tag follows the text, so AppendLine(null) writes only the tag.
      this.Append(text + HTML.LineBreakTag);
    }

    public void AppendLine()
    {
      this.Append(HTML.LineBreakTag);
    }

    public override string ToString()
    {
      return m_StringBuilder.ToString();
    }
  }
}
