using System.IO;
using System.Text;

namespace Component_Ongaku {
  public static class StringHelper {
    /// <summary>
    /// Converts a given string into a UTF-8 encoded stream.
    /// </summary>
    /// <param name="value">The string to encode.</param>
    public static Stream ToStream(this string value) {
      // A null string becomes an empty stream instead of throwing.
      return new MemoryStream(Encoding.UTF8.GetBytes(value ?? string.Empty));
    }
  }
}
