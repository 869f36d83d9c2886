/*
 * Converts plist XML files into Hashtable trees and back. Load parses with the DOM, requires a
 * root plist whose first element is a dict, reads it recursively through ReadDict and ReadValue,
 * and merges the top-level keys into the caller's table. Save writes the tree recursively through
 * WriteValue into memory, then writes the file in one step. Validation failures and exceptions
 * thrown during parsing or writing come back as a message string instead of being thrown.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ObteRia
{
    // Конфигурации в формате Apple plist (XML) <-> Hashtable / ArrayList.
    // dict - Hashtable, array - ArrayList, string, integer - int, real - float, true/false - bool.
    // Load / Save возвращают string.Empty при успехе, иначе текст ошибки.
    public static class PList
    {
        // путь к файлу конфигурации по ее имени ("Player", "Controls/Loc001", "Language/English/Texts")
        public static string Url(string name)
        {
            // For example, "Controls/Loc001" gives <app>/Load/Controls/Loc001.xml; the name may
            // include subfolders but no extension.
            return PathUtils.GetAppPath() + "/Load/" + name + ".xml";
        }

        // то же для языкозависимых файлов: <path><язык>/<name>, если такой есть, иначе <path><name>
        public static string UrlLang(string path, string name)
        {
            string lang = Reg.GetLang();
            if (!string.IsNullOrEmpty(lang))
            {
                // The path must end with a slash; for example, path "Language/", name "Texts" and
                // language "English" first try Language/English/Texts.
                string langUrl = Url(path + lang + "/" + name);
                if (File.Exists(langUrl)) return langUrl;
            }
            return Url(path + name);
        }

        public static string Load(string url, Hashtable target)
        {
            if (target == null) return "PList.Load(" + url + "): target is null";
            if (!File.Exists(url)) return "PList.Load: file not found: " + url;
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTD processing is allowed because saved files carry a DOCTYPE; with a null
                // resolver the external DTD is not fetched.
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(url, settings))
                {
                    doc.Load(reader);
                }
                XmlElement root = doc.DocumentElement;
                // Only the first element child of plist is read, and any later elements are
                // ignored.
                XmlElement dict = root != null && root.Name == "plist" ? FirstElement(root) : null;
                if (dict == null || dict.Name != "dict")
                {
                    return "PList.Load: " + url + " has no <plist><dict>";
                }
                // The whole tree is built before merging, so a parse error leaves target
                // unchanged. Keys already in target that the file lacks are kept, and matching
                // keys are overwritten.
                Hashtable hash = ReadDict(dict);
                foreach (DictionaryEntry e in hash)
                {
                    target[e.Key] = e.Value;
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                return "PList.Load: " + url + ": " + e.Message;
            }
        }

        // indent: с отступами и переводами строк (для правки человеком, напр. тексты из GameEditor)
        public static string Save(string url, Hashtable source, bool indent)
        {
            if (source == null) return "PList.Save(" + url + "): source is null";
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // UTF-8 without a byte order mark.
                settings.Encoding = new UTF8Encoding(false);
                settings.Indent = indent;
                settings.IndentChars = "\t";
                // Serializing into memory first means a failure mid-write leaves the existing file
                // untouched.
                using (MemoryStream ms = new MemoryStream())
                {
                    using (XmlWriter w = XmlWriter.Create(ms, settings))
                    {
                        w.WriteStartDocument();
                        w.WriteDocType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
                        w.WriteStartElement("plist");
                        w.WriteAttributeString("version", "1.0");
                        WriteValue(w, source, "");
                        w.WriteEndElement();
                        w.WriteEndDocument();
                    }
                    File.WriteAllBytes(url, ms.ToArray());
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                return "PList.Save: " + url + ": " + e.Message;
            }
        }

        /// <summary>
        /// Skips text, whitespace and comment nodes.
        /// </summary>
        private static XmlElement FirstElement(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlElement el = child as XmlElement;
                if (el != null) return el;
            }
            return null;
        }

        private static Hashtable ReadDict(XmlElement dict)
        {
            Hashtable hash = new Hashtable();
            // Children must alternate key and value, and key holds a pending key until its value
            // arrives. Two keys in a row, or a value without a key, throws. With duplicate keys,
            // the last value wins.
            string key = null;
            foreach (XmlNode child in dict.ChildNodes)
            {
                XmlElement el = child as XmlElement;
                if (el == null) continue;
                if (el.Name == "key")
                {
                    if (key != null) throw new FormatException("<key>" + key + "</key> without value");
                    key = el.InnerText;
                }
                else
                {
                    if (key == null) throw new FormatException("<" + el.Name + "> without <key> in <dict>");
                    hash[key] = ReadValue(el);
                    key = null;
                }
            }
            if (key != null) throw new FormatException("<key>" + key + "</key> without value");
            return hash;
        }

        /// <summary>
        /// Only the seven kinds below are accepted, so date or data elements throw. Numbers parse
        /// with the invariant culture, so "1.5" reads as 1.5 under any system locale, and an
        /// integer outside int range throws.
        /// </summary>
        private static object ReadValue(XmlElement el)
        {
            switch (el.Name)
            {
                case "dict":
                    return ReadDict(el);
                case "array":
                    ArrayList list = new ArrayList();
                    foreach (XmlNode child in el.ChildNodes)
                    {
                        XmlElement item = child as XmlElement;
                        if (item != null) list.Add(ReadValue(item));
                    }
                    return list;
                case "string":
                    return el.InnerText;
                case "integer":
                    return int.Parse(el.InnerText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
                case "real":
                    return float.Parse(el.InnerText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
            }
            throw new FormatException("unknown plist element <" + el.Name + ">");
        }

        /// <summary>
        /// path is used only for error messages: the root "" becomes "/Items" under key Items,
        /// "/Items[2]" at index 2, then "/Items[2]/Name".
        /// </summary>
        private static void WriteValue(XmlWriter w, object value, string path)
        {
            if (value is string)
            {
                w.WriteElementString("string", (string)value);
            }
            else if (value is bool)
            {
                // Booleans are written as empty true or false elements.
                w.WriteStartElement((bool)value ? "true" : "false");
                w.WriteEndElement();
            }
            else if (value is int)
            {
                w.WriteElementString("integer", ((int)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is float)
            {
                // The "R" round-trip format makes the float read back by ReadValue equal the one
                // written.
                w.WriteElementString("real", ((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                IDictionary dict = (IDictionary)value;
                ArrayList keys = new ArrayList();
                foreach (object k in dict.Keys)
                {
                    if (!(k is string)) throw new FormatException(path + ": key " + k + " is not a string");
                    keys.Add(k);
                }
                // Sorting the keys ordinally makes the output the same across runs, whatever the
                // Hashtable's internal order.
                keys.Sort(StringComparer.Ordinal);
                w.WriteStartElement("dict");
                foreach (string k in keys)
                {
                    w.WriteElementString("key", k);
                    WriteValue(w, dict[k], path + "/" + k);
                }
                w.WriteEndElement();
            }
            else if (value is IList)
            {
                w.WriteStartElement("array");
                int i = 0;
                foreach (object item in (IList)value)
                {
                    // Post-increment gives the first item index [0].
                    WriteValue(w, item, path + "[" + i++ + "]");
                }
                w.WriteEndElement();
            }
            else
            {
                // Any other value, including null, double or long, throws, and Save turns that
                // exception into its error string.
                throw new FormatException(path + ": value " + (value == null ? "null" : "of type " + value.GetType().Name) + " has no plist form");
            }
        }
    }
}
