/*
 * Parses JSON text into JsonData trees by recursive descent. NextToken skips whitespace and
 * classifies the next character or keyword, LookAhead peeks at it without moving, and ParseValue
 * dispatches to the object, array, string and number parsers. All of these share one char array
 * and a ref index, and each parser advances the index past what it consumed. Failures travel
 * through a shared success flag that callers check after each nested parse, but JsonDecode ignores
 * the flag and returns whatever ParseValue produced. Encoding is forwarded to JsonData.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine;

public class JSON
{
  /// <summary>
  /// Token codes returned by NextToken and LookAhead; TOKEN_NONE means either end of input or an
  /// unrecognised character.
  /// </summary>
  public const int TOKEN_NONE = 0;
  public const int TOKEN_CURLY_OPEN = 1;
  public const int TOKEN_CURLY_CLOSE = 2;
  public const int TOKEN_SQUARED_OPEN = 3;
  public const int TOKEN_SQUARED_CLOSE = 4;
  public const int TOKEN_COLON = 5;
  public const int TOKEN_COMMA = 6;
  public const int TOKEN_STRING = 7;
  public const int TOKEN_NUMBER = 8;
  public const int TOKEN_TRUE = 9;
  public const int TOKEN_FALSE = 10;
  public const int TOKEN_NULL = 11;

  /// <summary>
  /// Sets only the starting capacity of each string buffer, not a length limit.
  /// </summary>
  private const int BUILDER_CAPACITY = 2000;

  public JSON()
  {
  }

  /// <summary>
  /// Returns null when no TextAsset exists at the resources path.
  /// </summary>
  public static JsonData JsonDecodeFromResource(string jsonFilePath) {
    TextAsset textAsset = (TextAsset) Resources.Load(jsonFilePath);
    if (textAsset == null) {
      return null;
    }
    return JsonDecode(textAsset.text);
  }

  /// <summary>
  /// Read and parse errors are swallowed, so null covers a missing file, an empty file and any
  /// exception.
  /// </summary>
  public static JsonData JsonDecodeFromFile(string jsonFilePath) {
    try {
      return JsonDecode(File.ReadAllText(jsonFilePath));
    } catch {
    }
    return null;
  }

  /// <summary>
  /// Text after the first value is ignored, so "1 2" decodes to 1, and a malformed number such as
  /// "1-" decodes to 0 because success is never checked here.
  /// </summary>
  public static JsonData JsonDecode(string jsonString)
  {
    bool success = true;

    if (!string.IsNullOrEmpty(jsonString))
    {
      char[] json = jsonString.ToCharArray();
      int index = 0;
      return ParseValue(json, ref index, ref success);
    }
    return null;
  }

  public static string JsonEncode(JsonData jd)
  {
    return jd.JsonEncode();
  }

  /// <summary>
  /// Commas are simply skipped, so {"a":1 "b":2} and {,"a":1} both parse; a key must start with a
  /// quote.
  /// </summary>
  protected static JsonData ParseObject(char[] json, ref int index, ref bool success) {
    JsonData dic = new JsonData(JsonType.OBJECT);

    NextToken(json, ref index);

    bool done = false;
    while (!done) {
      int token = LookAhead(json, index);
      if (token == TOKEN_NONE) {
        success = false;
        return null;
      } else if (token == TOKEN_COMMA) {
        NextToken(json, ref index);
      } else if (token == TOKEN_CURLY_CLOSE) {
        NextToken(json, ref index);
        return dic;
      } else {
        // name
        string name = ParseString(json, ref index, ref success);
        if (!success) {
          success = false;
          return null;
        }

        // :
        token = NextToken(json, ref index);
        if (token != TOKEN_COLON) {
          success = false;
          return null;
        }

        // value
        JsonData value = ParseValue(json, ref index, ref success);
        if (!success) {
          success = false;
          return null;
        }

        // add obj
        dic.AddToDictionary(name, value);
      }
    }

    return dic;
  }

  /// <summary>
  /// Commas are skipped in the same lenient way, so [1,,2] gives [1,2].
  /// </summary>
  protected static JsonData ParseArray(char[] json, ref int index, ref bool success) {
    JsonData array = new JsonData(JsonType.ARRAY);

    // [
    NextToken(json, ref index);

    bool done = false;
    while (!done) {
      int token = LookAhead(json, index);
      if (token == TOKEN_NONE) {
        success = false;
        return null;
      } else if (token == TOKEN_COMMA) {
        NextToken(json, ref index);
      } else if (token == TOKEN_SQUARED_CLOSE) {
        NextToken(json, ref index);
        break;
      } else {
        JsonData value = ParseValue(json, ref index, ref success);

        if (!success) {
          return null;
        }
        array.AddToArray(value);
      }
    }
    return array;
  }

  /// <summary>
  /// A JSON null produces a C# null child rather than a node, so code reading the result must check
  /// elements for null.
  /// </summary>
  protected static JsonData ParseValue(char[] json, ref int index, ref bool success) {
    switch (LookAhead(json, index)) {
      case TOKEN_STRING:
        string s = ParseString(json, ref index, ref success);
        return new JsonData(s);
      case TOKEN_NUMBER:
        double n = ParseNumber(json, ref index, ref success);
        return new JsonData(n);
      case TOKEN_CURLY_OPEN:
        return ParseObject(json, ref index, ref success);
      case TOKEN_SQUARED_OPEN:
        return ParseArray(json, ref index, ref success);
      case TOKEN_TRUE:
        JsonData v3 = new JsonData(true);
        NextToken(json, ref index);
        return v3;
      case TOKEN_FALSE:
        JsonData v4 = new JsonData(false);
        NextToken(json, ref index);
        return v4;
      case TOKEN_NULL:
        NextToken(json, ref index);
        return null;
    }
    // Any other token, including TOKEN_NONE at end of input, fails the parse.
    success = false;
    return null;
  }

  protected static string ParseString(char[] json, ref int index, ref bool success) {
    StringBuilder s = new StringBuilder(BUILDER_CAPACITY);
    char c;

    EatWhitespace(json, ref index);

    // "
    c = json[index++];

    // Reads until an unescaped quote; reaching end of input first leaves complete false, and the
    // method fails with null.
    bool complete = false;
    while (!complete) {

      if (index == json.Length) {
        break;
      }

      c = json[index++];
      if (c == '"') {
        complete = true;
        break;
      } else if (c == '\\') {

        if (index == json.Length)
          break;
        c = json[index++];
        if (c == '"') {
          s.Append('"');
        } else if (c == '\\') {
          s.Append('\\');
        } else if (c == '/') {
          s.Append('/');
        } else if (c == 'b') {
          s.Append('\b');
        } else if (c == 'f') {
          s.Append('\f');
        } else if (c == 'n') {
          s.Append('\n');
        } else if (c == 'r') {
          s.Append('\r');
        } else if (c == 't') {
          s.Append('\t');
        } else if (c == 'u') {
          int remainingLength = json.Length - index;
          if (remainingLength >= 4) {
            // parse the hex digits into an integer code point
            uint codePoint;
            if (!(success = UInt32.TryParse(new string(json, index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out codePoint))) {
              return string.Empty;
            }
            // add the hex value as one UTF-16 char; a surrogate pair comes as two escapes
            s.Append((char) codePoint);
            // skip 4 chars
            index += 4;
          } else
            break;
        }

      } else {
        // A raw newline throws instead of failing through the success flag, which is why the
        // encoder writes \n.
        if (c == '\n') {
          throw new Exception("Error: string broken '" + s + "<', use \\n instead");
        }
        s.Append(c);
      }
    }
    if (!complete) {
      success = false;
      return null;
    }
    return s.ToString();
  }

  /// <summary>
  /// Takes the longest run of number characters and lets Double.TryParse with the invariant culture
  /// judge it: "-1.5e3" gives -1500, while "1-2" is a single run that fails, sets success to false
  /// and returns 0.
  /// </summary>
  protected static double ParseNumber(char[] json, ref int index, ref bool success) {
    EatWhitespace(json, ref index);

    int lastIndex = GetLastIndexOfNumber(json, index);
    int charLength = (lastIndex - index) + 1;
    double result;

    success = Double.TryParse(new string(json, index, charLength), NumberStyles.Any, CultureInfo.InvariantCulture,
        out result);
    index = lastIndex + 1;
    return result;
  }

  /// <summary>
  /// Returns the index of the last number character: for "12," starting at 0 the loop stops at 2
  /// and the method returns 1.
  /// </summary>
  protected static int GetLastIndexOfNumber(char[] json, int index) {
    int lastIndex;

    for (lastIndex = index; lastIndex < json.Length; lastIndex++)
      if ("0123456789+-.eE".IndexOf(json[lastIndex]) == -1) {
        break;
      }
    return lastIndex - 1;
  }

  protected static void EatWhitespace(char[] json, ref int index) {
    while (index < json.Length) {
      if (" \t\n\r".IndexOf(json[index]) == -1) {
        break;
      }
      index++;
    }
  }

  protected static int LookAhead(char[] json, int index) {
    // Works on a copy of the index so the caller's position does not change.
    int saveIndex = index;
    return NextToken(json, ref saveIndex);
  }

  /// <summary>
  /// Consumes single-character tokens; for a quote or a digit only the first character is
  /// classified, so ParseString and ParseNumber are called from the position before it and reread
  /// it.
  /// </summary>
  protected static int NextToken(char[] json, ref int index) {
    EatWhitespace(json, ref index);

    if (index == json.Length) {
      return TOKEN_NONE;
    }

    char c = json[index];
    index++;

    switch (c) {
      case '{':
        return TOKEN_CURLY_OPEN;
      case '}':
        return TOKEN_CURLY_CLOSE;
      case '[':
        return TOKEN_SQUARED_OPEN;
      case ']':
        return TOKEN_SQUARED_CLOSE;
      case ',':
        return TOKEN_COMMA;
      case '"':
        return TOKEN_STRING;
      case '-':
      case '0':
      case '1':
      case '2':
      case '3':
      case '4':
      case '5':
      case '6':
      case '7':
      case '8':
      case '9':
        return TOKEN_NUMBER;
      case ':':
        return TOKEN_COLON;
    }
    // Steps back so the keyword checks start at the unmatched character; if none matches, the
    // index is left where it was.
    index--;

    int remainingLength = json.Length - index;

    // false
    if (remainingLength >= 5) {
      if (json[index] == 'f' &&
        json[index + 1] == 'a' &&
        json[index + 2] == 'l' &&
        json[index + 3] == 's' &&
        json[index + 4] == 'e') {
        index += 5;
        return TOKEN_FALSE;
      }
    }

    // true
    if (remainingLength >= 4) {
      if (json[index] == 't' &&
        json[index + 1] == 'r' &&
        json[index + 2] == 'u' &&
        json[index + 3] == 'e') {
        index += 4;
        return TOKEN_TRUE;
      }
    }

    // null
    if (remainingLength >= 4) {
      if (json[index] == 'n' &&
        json[index + 1] == 'u' &&
        json[index + 2] == 'l' &&
        json[index + 3] == 'l') {
        index += 4;
        return TOKEN_NULL;
      }
    }

    return TOKEN_NONE;
  }

}
