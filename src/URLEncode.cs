/*
 * Percent-encodes a string one byte at a time from its UTF-8 form, and keeps only ASCII letters
 * and digits as they are.
 */
using System.Text;
using UnityEngine; 
using System;
using System.Text.RegularExpressions;

public class URLEncode : MonoBehaviour {

    public static string Encode(string strCode)
    {
        StringBuilder UrlEncoded = new StringBuilder();
	    byte[] ByteArr = Encoding.UTF8.GetBytes(strCode); 
	    Regex reg = new Regex("^[A-Za-z0-9]+$");
        for (int i=0; i < ByteArr.Length; i++)
        {
            // Each byte becomes one char, so bytes of multi-byte characters never match and always
            // get encoded.
            string code = Convert.ToChar(ByteArr[i]).ToString();
            if (reg.IsMatch(code))
            {
                UrlEncoded.Append(code);
            }
            else{
                // Uses lowercase hex padded to two digits: a space becomes "%20" and "é" becomes
                // "%c3%a9".
                UrlEncoded.Append("%" + Convert.ToString(ByteArr[i], 16).PadLeft(2, '0'));
            }
        }
        return UrlEncoded.ToString();
    }
}
