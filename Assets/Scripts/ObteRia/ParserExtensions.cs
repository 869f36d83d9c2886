/*
 * Converts between text and Unity values in a tagged format such as "Vector3(1.0,2.0,3.0)" or flat
 * "key,value,key,value" lists. Parsing runs in two stages: SplitParamsString breaks the text into
 * tokens on punctuation and whitespace, then ParseParamsTween walks the tokens and turns type tags
 * and their following numbers into Vector2, Vector3, Quaternion, Color or string lists. ParseTween
 * and the Parse* helpers build on that pipeline. ToTweenString and the To*String helpers write
 * values back in the same tagged shapes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ObteRia;

namespace ObteRia {

//  Permite realizar la serializción de algunos datos.

public static class ParserExtensions{

  /// <summary>
  /// Separators are space, comma, the three bracket pairs, carriage return, line feed and tab, so
  /// "Vector3(1.0, 2.0, 3.0)" yields the tokens Vector3, 1.0, 2.0 and 3.0.
  /// </summary>
  static readonly char[] splitChars = new char[] {' ',',','(',')','[',']','{','}',Convert.ToChar(13),Convert.ToChar(10),Convert.ToChar(9)};

  //--------------------------------------------
  public static string[] SplitParamsString(this string paramString){
    if(paramString == null){
        return null;
    }
    // RemoveEmptyEntries drops the empty pieces left between adjacent separators such as ", (", so
    // tags and their numbers sit in consecutive tokens.
    string[] param = paramString.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
    return param;
  }

  public static object[] ParseParamsTween(this string[] strParam){
    if(strParam == null) {
        return null;
    }

    // Each output value consumes at least one token, so the token count bounds the result size.
    // The array is trimmed to p values at the end.
    object[] objParam = new object[strParam.Length];
    int i = 0;
    int p = 0;

    // i indexes tokens and p indexes output values. A type tag reads a fixed number of following
    // tokens, so a tag too close to the end reads past the array and throws.
    while(i < strParam.Length){
      objParam[p] = strParam[i];
      switch(strParam[i]){
        case "Vector3":
            objParam[p] = new Vector3( strParam[i+1].ParseFloat(),
                                       strParam[i+2].ParseFloat(),
                                       strParam[i+3].ParseFloat());
            p++;
            i+=4;
            break;
        case "Vector2":
            objParam[p] = new Vector2( strParam[i+1].ParseFloat(),
                                       strParam[i+2].ParseFloat());
            p++;
            i+=3;
            break;
        case "Quaternion":
            objParam[p] = new Quaternion(strParam[i+1].ParseFloat(),
                                        strParam[i+2].ParseFloat(),
                                        strParam[i+3].ParseFloat(),
                                        strParam[i+4].ParseFloat());
            p++;
            i+=5;
            break;
        case "Color":
            // Components are read as whole bytes 0 to 255 through Color32, so "Color 255 0 0 255"
            // becomes opaque red. Decimals or values above 255 make Convert.ToByte throw.
            Color cor = new Color32( Convert.ToByte( strParam[i+1]),
                                     Convert.ToByte( strParam[i+2]),
                                     Convert.ToByte( strParam[i+3]),
                                     Convert.ToByte( strParam[i+4]));
            objParam[p] = cor;
            p++;
            i+=5;
            break;
        case "Array":
            List<string> list = new List<string>();
            // The token after the tag is the element count, e.g. "Array 2 a b" yields a list of
            // "a" and "b". If fewer tokens remain, the error is logged and the partial list is
            // kept.
            int size = strParam[i+1].ParseInt();
            int it   = i+2;
            for(int k = 0; k < size; k++){
              if(it >= strParam.Length){
                Debug.LogError("Array length not valid ="+strParam.ToStringRecursive() + "i="+i);
                break;
              }
              list.Add(strParam[it]);
              it++;
            }
            objParam[p] = list;
            p++;
            i=it;
            break;
        default:
            float auxFloat;
            // Only tokens containing a dot become floats, so "5" stays the string "5" while "5.0"
            // becomes 5f. Invariant culture keeps the dot as the decimal separator. Any other
            // token, such as a key name, stays a string.
            if(strParam[i].Contains(".") && float.TryParse(strParam[i], NumberStyles.Float, CultureInfo.InvariantCulture, out auxFloat)){
                objParam[p] = auxFloat;
            }
            // Matching is case-insensitive, so "True" and "FALSE" also become booleans.
            if(strParam[i].ToLower() == "true"){
                objParam[p] = true;
            }
            if(strParam[i].ToLower() == "false"){
                objParam[p] = false;
            }
            p++;i++;
            break;

      }
    }

    // al final recomponner el array tamaño p;
    object[] objParamFixed = new object[p];
    System.Array.Copy( objParam, objParamFixed, p);
    return objParamFixed;
  }

  public static Hashtable ParseTween(this string paramString){
    object[] objParam = paramString.SplitParamsString().ParseParamsTween();
    if (objParam == null) {
        return null;
    }
    // iTween.Hash pairs the values as key, value, key, value.
    Hashtable args = iTween.Hash( objParam);
    return args;
  }

  // Parsea un Hashtable de iTween al formato String que admite el parser
  // de XUI
  public static string ToTweenString(this Hashtable hash){
    string str = string.Empty;
    if(hash != null){
      bool primera = true;
      // Keys are cast to string, and each pair is written as "key,value", with pairs joined by
      // commas and no trailing comma. Hashtable enumeration order is not defined, so key order in
      // the output may vary.
      foreach(string key in hash.Keys){
        if(!primera){
            str += ",";
        }else {
            primera = false;
        }
        str += key + ",";
        object val = hash[key];
        // Dispatch uses the runtime type's full name, so only the exact types listed are written.
        // Any other type logs a warning and contributes an empty value.
        string tipo = val.GetType().ToString();
        string par;
        switch(tipo){
          case "System.String":
            par = (string)val;
            break;
          case "System.Boolean":
            par = ((bool)val).ToBoolString();
            break;
          case "System.Single":
            par = val.ToFloatString();
            break;
          case "System.Int32":
            par = val.ToString();
            break;
          case "UnityEngine.Vector2":
            par = ((Vector2)val).ToVector2String();
            break;
          case "UnityEngine.Vector3":
            par = ((Vector3)val).ToVector3String();
            break;
          case "UnityEngine.Quaternion":
            par = ((Quaternion)val).ToQuaternionString();
            break;
          case "UnityEngine.Color":
            par = ((Color)val).ToColorString();
            break;
          case "UnityEngine.Color32":
            par = ((Color32)val).ToColorString();
            break;
          default:
            Debug.LogWarning("ToTweenString. Not supported value type: "+tipo);
            par = string.Empty;
            break;
        }
        str+=par;
      }
    }
    return str;
  }

  public static string ToVector3String(this Vector3 vector){

    string vectorString = "Vector3(" + vector.x.ToFloatString() + "," + vector.y.ToFloatString() + "," + vector.z.ToFloatString()+")";
    return vectorString;
  }

  public static string ToVector2String(this Vector2 vector){
    string vectorString = "Vector2(" + vector.x.ToFloatString() + "," + vector.y.ToFloatString()+")";
    return vectorString;
  }

  public static string ToQuaternionString(this Quaternion qua){
    string quaString = "Quaternion(" + qua.x.ToFloatString() + "," + qua.y.ToFloatString() + "," + qua.z.ToFloatString() + "," + qua.w.ToFloatString() +")";
    return quaString;
  }

  public static string ToColorString(this Color col){
    // Conversion to Color32 stores each channel as a byte, so a color written and parsed back
    // comes out in steps of 1/255.
    Color32 col32 = col;

    string colString = "Color(" + col32.r + "," + col32.g + "," + col32.b + "," +col32.a+")";
    return colString;
  }

  public static string ToColorString(this Color32 col32){
    string colString = "Color(" + col32.r + "," + col32.g + "," + col32.b + "," +col32.a+")";
    return colString;
  }

  public static Vector3 ParseVector3(this string str){
    Vector3 outVector  = new Vector3();
    object[] data = str.SplitParamsString().ParseParamsTween();
    // Only the first parsed value is used, cast to the expected type. An empty string returns the
    // zero default, and text whose first value is another type throws InvalidCastException.
    if(data.Length > 0 && data[0] != null){
      outVector = (Vector3)data[0];
    }
    return outVector;
  }

  public static Vector2 ParseVector2(this string str){
    Vector2 outVector  = new Vector2();
    object[] data = str.SplitParamsString().ParseParamsTween();
    if(data.Length > 0 && data[0] != null){
      outVector = (Vector2)data[0];
    }
    return outVector;
  }

  public static Quaternion ParseQuaternion(this string str){
    Quaternion outQua  = new Quaternion();
    object[] data = str.SplitParamsString().ParseParamsTween();
    if(data.Length > 0 && data[0] != null){
      outQua = (Quaternion)data[0];
    }
    return outQua;
  }

  public static Color ParseColor(this string str){
    // The default here has all channels zero, which is transparent black.
    Color outCol  = new Color();
    object[] data = str.SplitParamsString().ParseParamsTween();
    if(data.Length > 0 && data[0] != null){
      outCol = (Color)data[0];
    }
    return outCol;
  }

}
}
