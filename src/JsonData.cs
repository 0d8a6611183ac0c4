/*
 * Represents one JSON value as a tagged node: type decides which of the list, dictionary, bool,
 * double or string fields holds the value, and the other fields stay unused. Constructors build
 * nodes from primitives, lists, dictionaries, enums, Unity colours, vectors and textures (stored
 * as base64 PNG text), or from the public string, int and float members of any object through
 * reflection. Parsing is handed to JSON.JsonDecode, while encoding happens here by recursing
 * through _JsonEncode. Converters read values back, parsing text when a number was stored as a
 * string, and ToObject reverses the reflection constructor. Members that need a particular node
 * type throw when called on a node of another type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Reflection;
using System.Globalization;

public class JsonData : IEnumerable
{
  /// <summary>
  /// Decides which backing field is meaningful; only the (JsonType) constructor allocates
  /// containers generically, so every other constructor that makes an ARRAY or OBJECT allocates its
  /// own list or dictionary.
  /// </summary>
  public JsonType type;

  // Arrays and objects
  private List<JsonData> arrayData;
  /// <summary>
  /// Null unless type is OBJECT, so members that use it without a type check, such as RemoveKey and
  /// AddToDictionary, need an OBJECT node.
  /// </summary>
  private Dictionary<string, JsonData> objectData;

  // Actual values
  private bool boolValue;
  /// <summary>
  /// Holds every NUMBER, including ints and floats, which reach the double constructor by implicit
  /// conversion.
  /// </summary>
  private double doubleValue;
  private string stringValue;

  /// <summary>
  /// Reads public instance fields first, then public properties, keeping only string, int and float
  /// members and skipping all others. A property with the same name as a field overwrites it,
  /// because the indexer setter replaces existing keys. For example, an object with public int Id =
  /// 3 and string Name = "a" becomes {"Id":3,"Name":"a"}.
  /// </summary>
  public JsonData(object obj)
  {
    type = JsonType.OBJECT;
    objectData = new Dictionary<string, JsonData>();

    foreach (FieldInfo fieldInfo in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
    {
      string key = fieldInfo.Name;


      if (fieldInfo.FieldType == typeof(string))
      {
        string value = (string) fieldInfo.GetValue(obj);

        // A null string is kept as null here; _JsonEncode later writes it as an empty string.
        this[key] = new JsonData(value);
      }
      else if (fieldInfo.FieldType == typeof(int))
      {
        int value = (int) fieldInfo.GetValue(obj);

        this[key] = new JsonData(value);
      }
      else if (fieldInfo.FieldType == typeof(float))
      {
        float value = (float)fieldInfo.GetValue(obj);

        this[key] = new JsonData(value);
      }
    }

    foreach (PropertyInfo propertyInfo in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
    {
      string key = propertyInfo.Name;
      if (propertyInfo.PropertyType == typeof(string))
      {
        string value = (string) propertyInfo.GetValue(obj, null);

        this[key] = new JsonData(value);
      }
      else if (propertyInfo.PropertyType == typeof(int))
      {
        int value = (int) propertyInfo.GetValue(obj, null);

        this[key] = new JsonData(value);
      }
      else if (propertyInfo.PropertyType == typeof(float))
      {
        float value = (float)propertyInfo.GetValue(obj, null);

        this[key] = new JsonData(value);
      }
    }
  }


  /// <summary>
  /// Stores the enum member's name as text so that ToEnum&lt;T&gt; can parse it back.
  /// </summary>
  public JsonData(Enum enumValue)
  {
    type = JsonType.STRING;
    SetString(enumValue.ToString());
  }

  /// <summary>
  /// Creates an empty container for ARRAY or OBJECT; for any other type no value is set, so a
  /// NUMBER reads 0, a BOOL false and a STRING null until a Set method is called.
  /// </summary>
  public JsonData(JsonType jsonType)
  {
    type = jsonType;

    switch (type)
    {
      case JsonType.ARRAY:
        arrayData = new List<JsonData>();
        break;
      case JsonType.OBJECT:
        objectData = new Dictionary<string, JsonData>();
        break;
    }
  }

  /// <summary>
  /// The array and list constructors wrap each element in its own child node, in the same order.
  /// </summary>
  public JsonData(string[] list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach(string s in list)
    {
      AddToArray(new JsonData(s));
    }
  }

  /// <summary>
  /// Floats widen to double, so 0.1f is stored as 0.100000001490116 and is encoded with those extra
  /// digits.
  /// </summary>
  public JsonData(float[] list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (float f in list)
    {
      AddToArray(new JsonData(f));
    }
  }

  public JsonData(int[] list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (int i in list)
    {
      AddToArray(new JsonData(i));
    }
  }

  public JsonData(bool[] list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (bool b in list)
    {
      AddToArray(new JsonData(b));
    }
  }

  public JsonData(List<string> list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (string s in list)
    {
      AddToArray(new JsonData(s));
    }
  }

  public JsonData(List<float> list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (float f in list)
    {
      AddToArray(new JsonData(f));
    }
  }

  public JsonData(List<int> list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (int i in list)
    {
      AddToArray(new JsonData(i));
    }
  }

  public JsonData(List<bool> list)
  {
    type = JsonType.ARRAY;

    arrayData = new List<JsonData>();
    foreach (bool b in list)
    {
      AddToArray(new JsonData(b));
    }
  }

  /// <summary>
  /// Copies every entry: string values become STRING children and float values become NUMBER
  /// children.
  /// </summary>
  public JsonData(Dictionary<string, string> dict)
  {
    type = JsonType.OBJECT;

    objectData = new Dictionary<string, JsonData>();

    foreach (string key in dict.Keys)
    {
      this[key] = new JsonData(dict[key]);
    }
  }

  public JsonData(Dictionary<string, float> dict)
  {
    type = JsonType.OBJECT;

    objectData = new Dictionary<string, JsonData>();

    foreach (string key in dict.Keys)
    {
      this[key] = new JsonData(dict[key]);
    }
  }

  public JsonData(string str)
  {
    type = JsonType.STRING;

    SetString(str);
  }

  /// <summary>
  /// Encodes the texture as PNG and then as base64 so the image fits inside a JSON string;
  /// ToTexture2D reverses both steps.
  /// </summary>
  public JsonData(Texture2D texture2D)
  {
    type = JsonType.STRING;

    SetString(ByteToString(texture2D.EncodeToPNG()));
  }

  public JsonData(double number)
  {
    type = JsonType.NUMBER;

    SetNumber(number);
  }

  public JsonData(bool b)
  {
    type = JsonType.BOOL;

    SetBool(b);
  }

  /// <summary>
  /// Stores Unity's text form, for example RGBA(1.000, 0.000, 0.000, 1.000), which ToColor later
  /// strips and splits; any digits that this formatting rounds away cannot be recovered.
  /// </summary>
  public JsonData(Color c)
  {
    type = JsonType.STRING;
    SetString(c.ToString());
  }

  /// <summary>
  /// Stores Unity's parenthesised, comma-separated text, which ToVector3 strips and splits; digits
  /// dropped by Vector3.ToString cannot be recovered.
  /// </summary>
  public JsonData(Vector3 vec3)
  {
    type = JsonType.STRING;
    SetString(vec3.ToString());
  }

  /// <summary>
  /// Forwards to the typed enumerator, which walks by integer index and therefore works only on
  /// arrays.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  public string JsonEncode()
  {
    return _JsonEncode(this);
  }

  /// <summary>
  /// The TextAsset is dereferenced directly, so a missing resource throws here, whereas
  /// JSON.JsonDecodeFromResource returns null.
  /// </summary>
  public static JsonData ReadFromResource(string resourcePath) {
    return JSON.JsonDecode(((TextAsset) Resources.Load(resourcePath)).text);
  }

  /// <summary>
  /// Any failure, whether reading the file or decoding it, is swallowed and gives null.
  /// </summary>
  public static JsonData ReadFromFile(string path) {
    JsonData jsonData = null;
    try
    {
      jsonData = JSON.JsonDecode(File.ReadAllText(path));
    }
    catch {
    }
    return jsonData;
  }

  public static JsonData CreateFromString(string jsonDataString) {
    return JSON.JsonDecode(jsonDataString);
  }

  /// <summary>
  /// Overwrites the file with the line-broken encoding, which ReadFromFile can parse back.
  /// </summary>
  public void WriteToFile(string path) {
    File.WriteAllText(path, JsonEncode());
  }

  /// <summary>
  /// Builds the text by concatenation and recurses into children, putting each element or pair on
  /// its own line. An object appends ",\n" after every pair and then cuts the last two characters,
  /// so {"a":1} becomes "{\n\"a\":1\n}\n". Empty containers give "[\n]\n" and "{\n}\n".
  /// </summary>
  private string _JsonEncode(JsonData jd)
  {
    string result = string.Empty;

    // A null child, which comes from a parsed JSON null, is written as the literal null.
    if (jd == null)
    {
      result += "null";
    }
    else if (jd.type == JsonType.ARRAY)
    {
      result += "[\n";
      for (int i = 0; i < jd.Count; i++)
      {
        result += _JsonEncode(jd[i]);
        if (i != jd.Count - 1)
        {
          result += ",\n";
        }
        else
        {
          result += "\n";
        }
      }
      result += "]\n";
    }
    else if (jd.type == JsonType.OBJECT)
    {
      result += "{\n";
      foreach (string key in jd.objectData.Keys)
      {
        result += _JsonEncode(new JsonData(key)) + ":" + _JsonEncode(jd[key]);
        result += ",\n";
      }

      if (jd.objectData.Keys.Count > 0)
      {
        result = result.Substring(0, result.Length - 2) + "\n";
      }
      result += "}\n";
    }
    else if (jd.type == JsonType.STRING)
    {
      if (jd.stringValue == null)
      {
        // Replaces a null string with an empty one, which changes the node being encoded.
        jd.stringValue = string.Empty;
      }
      // Newlines must be escaped because ParseString throws on a raw newline inside a string;
      // quotes are escaped so that the string stays closed.
      result += "\"" + jd.stringValue.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";
    }
    else if (jd.type == JsonType.NUMBER)
    {
      // Whole values print without a decimal point, so 3.0 is written as 3.
      result += jd.doubleValue.ToString(CultureInfo.InvariantCulture);
    }
    else if (jd.type == JsonType.BOOL)
    {
      if (jd.boolValue)
        result += "true";
      else
        result += "false";
    }
    return result;
  }

  // Array properties ==========================================================================================
  public int Count
  {
    // Counts key/value pairs for objects and elements for arrays; the enumerator and
    // RemoveLastObject both depend on it.
    get
    {
      if (type == JsonType.OBJECT)
      {
        return objectData.Count;
      }
      else if (type == JsonType.ARRAY)
      {
        return arrayData.Count;
      }
      else
      {
        throw new Exception("Value is not an object or array");
      }
    }
  }

  // Convert =======================================================================================
  private byte[] StringToByte(string str)
  {
    // Throws FormatException when the text is not valid base64.
    return Convert.FromBase64String(str);
  }

  private string ByteToString(byte[] bytes)
  {
    return Convert.ToBase64String(bytes);
  }

  // Methods =======================================================================================
  public void AddToArray(JsonData jsonData)
  {
    // Appends at the end; the node must be an ARRAY, because only then is arrayData allocated.
    arrayData.Add(jsonData);
  }

  public void RemoveObjectAtIndex(int inx) {
    arrayData.RemoveAt(inx);
  }

  public void InsertToArray(int index, JsonData jsonData)
  {
    arrayData.Insert(index, jsonData);
  }

  /// <summary>
  /// Removes the element and then reinserts it, so toInx counts positions after the removal: moving
  /// index 0 to 2 in [a,b,c] gives [b,c,a].
  /// </summary>
  public void MoveObject(int fromInx, int toInx) {
    if (type == JsonType.ARRAY) {
      JsonData obj = arrayData[fromInx];
      arrayData.RemoveAt(fromInx);
      arrayData.Insert(toInx, obj);
    } else {
      throw new Exception("Value is not an array");
    }
  }

  public void RemoveKey(string key) {
    objectData.Remove(key);
  }

  public void RemoveAllKeys() {
    // Copies the keys first, because removing entries while enumerating the dictionary's own Keys
    // collection throws.
    foreach (string key in new List<string>(objectData.Keys)) {
      objectData.Remove(key);
    }
  }

  public void RemoveLastObject() {
    // Does nothing on an empty array.
    if (Count > 0) {
      arrayData.RemoveAt(Count - 1);
    }
  }

  /// <summary>
  /// Unlike the string indexer setter, Dictionary.Add throws on a duplicate key, so parsing an
  /// object with a repeated name throws instead of keeping the last value.
  /// </summary>
  public void AddToDictionary(string key, JsonData jsonData)
  {
    objectData.Add(key, jsonData);
  }

  public void SetNumber(double f)
  {
    doubleValue = f;
  }

  public void SetString(string s)
  {
    stringValue = s;
  }

  public void SetBool(bool b)
  {
    boolValue = b;
  }

  public bool ContainsKey(string key)
  {
    if (type == JsonType.OBJECT)
    {
      return objectData.ContainsKey(key);
    }
    else
    {
      throw new Exception("Value is not an object");
    }
  }

  public Texture2D ToTexture2D()
  {
    if (type == JsonType.STRING)
    {
      // The 1x1 size is only a starting size; LoadImage resizes the texture to the decoded image.
      Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
      tex.LoadImage(StringToByte(stringValue));
      return tex;
    }
    else
    {
      // Logs the actual node type before throwing, to help diagnose the failed conversion.
      Debug.Log(type);
      throw new Exception("Value can't convert to Texture2D");
    }
  }

  /// <summary>
  /// Truncates numbers toward zero, so 2.9 gives 2 and -2.9 gives -2; string values must be integer
  /// text, so "2.5" throws FormatException.
  /// </summary>
  public int ToInt()
  {
    if (type == JsonType.NUMBER)
    {
      return (int) doubleValue;
    }
    else if (type == JsonType.STRING)
    {
      return int.Parse(stringValue);
    }
    else
    {
      throw new Exception("Value is not a number");
    }
  }

  /// <summary>
  /// Needs a public parameterless constructor and an OBJECT node, because keys is null for any
  /// other node type. Each key is matched to a public field by exact name, then separately to a
  /// property; unmatched keys and members of other types are ignored. String members receive
  /// ToString(), so a NUMBER 3 becomes "3".
  /// </summary>
  public T ToObject<T>()
  {
    T t = (T) Activator.CreateInstance(typeof(T));

    foreach (string key in keys)
    {
      FieldInfo fieldInfo = t.GetType().GetField(key);
      if (fieldInfo != null)
      {
        if (fieldInfo.FieldType == typeof(string))
        {
          fieldInfo.SetValue(t, this[key].ToString());
        }
        else if (fieldInfo.FieldType == typeof(int))
        {
          fieldInfo.SetValue(t, this[key].ToInt());
        }
        else if (fieldInfo.FieldType == typeof(float))
        {
          fieldInfo.SetValue(t, this[key].ToFloat());
        }
      }
    }

    foreach (string key in keys)
    {
      PropertyInfo propertyInfo = t.GetType().GetProperty(key);
      if (propertyInfo != null)
      {
        if (propertyInfo.PropertyType == typeof(string))
        {
          propertyInfo.SetValue(t, this[key].ToString(), null);
        }
        else if (propertyInfo.PropertyType == typeof(int))
        {
          propertyInfo.SetValue(t, this[key].ToInt(), null);
        }
        else if (propertyInfo.PropertyType == typeof(float))
        {
          propertyInfo.SetValue(t, this[key].ToFloat(), null);
        }
      }
    }

    return t;
  }

  public T ToEnum<T>()
  {
    if (type == JsonType.STRING)
    {
      // Matching ignores case, so "red" matches Red; an unknown name throws ArgumentException.
      return (T)Enum.Parse(typeof(T), stringValue, true);
    }
    else
    {
      throw new Exception("Value is not correct");
    }
  }

  /// <summary>
  /// Returns a fresh snapshot, so a caller may remove keys while iterating over it; non-objects
  /// give null.
  /// </summary>
  public ArrayList keys
  {
    get
    {
      if (type == JsonType.OBJECT)
      {
        ArrayList keys = new ArrayList();
        foreach (string key in objectData.Keys)
        {
          keys.Add(key);
        }

        return keys;
      }
      return null;
    }
  }


  /// <summary>
  /// A number without a fraction prints as an integer, so 5.0 gives "5" and 5.25 gives "5.25". A
  /// BOOL falls through to base.ToString and gives the type name, not true or false.
  /// </summary>
  public override string ToString()
  {
    if (type == JsonType.STRING)
    {
      return stringValue;
    }
    else if (type == JsonType.NUMBER)
    {
      if (((int) doubleValue) == doubleValue)
        return ((int) doubleValue) + "";
      else
        return doubleValue.ToString(CultureInfo.InvariantCulture);
    }
    else if (type == JsonType.ARRAY)
    {
      return "JsonData(Array)[" + Count + "]";
    }
    else if (type == JsonType.OBJECT)
    {
      return "JsonData(Object)[" + Count + "]";
    }
    else
    {
      return base.ToString();
    }
  }


  /// <summary>
  /// Each element is converted with ToString, so nested containers appear as their
  /// "JsonData(...)[n]" placeholder text.
  /// </summary>
  public string[] ToStringArray()
  {
    if (type == JsonType.ARRAY)
    {
      string[] array = new string[arrayData.Count];
      for (int i = 0; i < arrayData.Count; ++i)
      {
        array[i] = arrayData[i].ToString();
      }

      return array;
    }
    else
    {
      throw new Exception("Value is not a Array");
    }
  }


  /// <summary>
  /// Rewrites stringValue in place: "RGBA(1.000, 0.500, 0.000, 1.000)" becomes
  /// "1.000,0.500,0.000,1.000" and splits into four floats, and the node keeps the stripped text
  /// afterwards.
  /// </summary>
  public Color ToColor()
  {
    if (type == JsonType.STRING)
    {
      stringValue = stringValue.Replace("RGBA(", string.Empty);
      stringValue = stringValue.Replace(")", string.Empty);
      stringValue = stringValue.Replace(" ", string.Empty);
      string[] v = stringValue.Split(',');

      return new Color(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture), float.Parse(v[3], CultureInfo.InvariantCulture));
    }
    else
    {
      throw new Exception("Value is not a Color");
    }
  }

  /// <summary>
  /// Strips brackets and spaces in place, so "(1.0, 2.0, 3.0)" becomes "1.0,2.0,3.0", and then
  /// parses three floats.
  /// </summary>
  public Vector3 ToVector3()
  {
    if (type == JsonType.STRING)
    {
      stringValue = stringValue.Replace("(", string.Empty);
      stringValue = stringValue.Replace(")", string.Empty);
      stringValue = stringValue.Replace(" ", string.Empty);
      string[] v = stringValue.Split(',');

      return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
    }
    else
    {
      throw new Exception("Value is not a Vector3");
    }
  }

  public float ToFloat()
  {
    if (type == JsonType.NUMBER)
    {
      // Narrows the stored double, so any precision beyond float is lost.
      return (float) doubleValue;
    }
    else if (type == JsonType.STRING)
    {
      return float.Parse(stringValue, CultureInfo.InvariantCulture);
    }
    else
    {
      throw new Exception("Value is not a number");
    }
  }

  public double ToDouble()
  {
    if (type == JsonType.NUMBER)
    {
      return doubleValue;
    }
    else if (type == JsonType.STRING)
    {
      return double.Parse(stringValue, CultureInfo.InvariantCulture);
    }
    else
    {
      throw new Exception("Value is not a number");
    }
  }

  public bool ToBool()
  {
    // Only BOOL nodes convert; a STRING node holding "true" throws.
    if (type == JsonType.BOOL)
    {
      return boolValue;
    }
    else
    {
      throw new Exception("Value is not a bool");
    }
  }

  /// <summary>
  /// The getter lets List report bad indices; the setter checks only the upper bound and replaces
  /// elements without ever appending, so use AddToArray to grow an array.
  /// </summary>
  public JsonData this[int inx]
  {
    get
    {
      if (type == JsonType.ARRAY)
      {
        return arrayData[inx];
      }
      else
      {
        throw new Exception("Value is not an array");
      }
    }
    set
    {
      if (type == JsonType.ARRAY)
      {
        if (inx < Count)
        {
          arrayData[inx] = value;
        }
        else
        {
          throw new Exception("Index " + inx + " is out of bounds");
        }
      }
      else
      {
        throw new Exception("Value is not an array");
      }
    }
  }

  /// <summary>
  /// The getter returns null for a missing key instead of throwing, so a null result can mean
  /// either a missing key or a JSON null value; the setter adds or replaces.
  /// </summary>
  public JsonData this[string key]
  {
    get
    {
      if (type == JsonType.OBJECT)
      {
        JsonData j;
        try
        {
          j = objectData[key];
        }
        catch
        {
          j = null;
        }
        return j;
      }
      else
      {
        throw new Exception("Value is not an object" + type);
      }
    }
    set
    {
      if (type == JsonType.OBJECT)
      {
        objectData[key] = value;
      }
      else
      {
        throw new Exception("Value is not an object");
      }
    }
  }

  /// <summary>
  /// Returns the concrete enumerator so that foreach over a JsonData yields JsonData items without
  /// casts.
  /// </summary>
  public JsonDataEnumerator GetEnumerator()
  {
    return new JsonDataEnumerator(this);
  }

  /// <summary>
  /// Walks by integer index starting at -1, and MoveNext checks the live Count, so removing
  /// elements during a loop shifts the later items. On an OBJECT node Count succeeds, but Current
  /// uses the int indexer and throws.
  /// </summary>
  public class JsonDataEnumerator : IEnumerator
  {

    private int nIndex;
    private JsonData collection;

    public JsonDataEnumerator(JsonData coll)
    {
      collection = coll;
      nIndex = -1;
    }


    object IEnumerator.Current
    {
      get
      {
        return Current;
      }
    }

    public void Reset()
    {
      nIndex = -1;
    }

    public bool MoveNext()
    {
      nIndex++;
      return nIndex < collection.Count;
    }

    public JsonData Current
    {
      get
      {
        return collection[nIndex];
      }
    }

  }

}
