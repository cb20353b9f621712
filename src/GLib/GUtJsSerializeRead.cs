/*
 * Reads named fields from a JSONObject into caller variables, the reading half of a serializer
 * pair that shares one Serialize signature with a writer. Each Serialize overload finds the field,
 * rejects it when it converts to false, checks its JSON type, and only then assigns through the
 * ref argument. On any failed step it returns false and leaves the caller's variable as it was.
 * The Read* helpers build on this by seeding a temporary and returning a supplied default on
 * false. Static helpers convert a string to and from uppercase hex of its UTF-8 bytes.
 */
using System;
using System.Text;

namespace GLib
{
    public class GUtJsSerializeRead : GUtJsSerializer
    {
        public GUtJsSerializeRead()
        {
        }
        public GUtJsSerializeRead(JSONObject jso)
        {
            m_jsObj = jso;
        }
        public static string ByteToHexString(byte[] bdata)
        {
            // A null array gives an empty string; each byte becomes two uppercase hex digits, so
            // bytes 0x0A, 0xFF give "0AFF".
            string strText = string.Empty;
            if (bdata != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bdata.Length; i++)
                {
                    sb.Append(bdata[i].ToString("X2"));
                }
                strText = sb.ToString();
            }
            return strText;
        }

        public static string UTF8HexEncode(string s)
        {
            string strResult = ByteToHexString( Encoding.UTF8.GetBytes(s) );

            return strResult;
        }

        public static string HexUTF8Decode(string s)
        {
            // Characters are taken in pairs, and a pair is parsed when the running index is odd;
            // with an odd length the last character is collected but never parsed, since the array
            // holds only s.Length / 2 bytes.
            byte[] ba = new byte[s.Length / 2];
            int nIndex = 0;
            string strTemp = string.Empty;
            foreach (char c in s)
            {
                strTemp += c;
                if (nIndex % 2 == 1)
                {
                    // Convert.ToByte with base 16 throws on a non-hex pair, and this loop is
                    // outside the try below, so that error reaches the caller.
                    ba[nIndex / 2] = Convert.ToByte(strTemp, 16);
                    strTemp = string.Empty;
                }
                nIndex++;
            }
            
            string result = string.Empty;
            // If decoding throws, the input is written to the console and the empty result is
            // returned instead.
            try
            {
                result = Encoding.UTF8.GetString(ba);
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format("HexUTF8Decode try decode string '{0}' fail", s));
            }

            return result;
        }

        public override bool WriteMode()
        {
            return false;
        }

        public override bool Serialize(string name, ref bool b)
        {
            if (!m_jsObj.HasField(name))
            {
                return false;
            }

            JSONObject child = m_jsObj.GetField(name);
            if (!child)
            {
                return false;
            }

            // The JSON type must match exactly, so a number stored under a bool field fails rather
            // than being converted.
            if (child.type != JSONObject.Type.BOOL)
            {
                return false;
            }

            b = child.b;

            return true;
        }
        public override bool Serialize(string name, ref string s)
        {
            if (!m_jsObj.HasField(name))
            {
                return false;
            }

            JSONObject child = m_jsObj.GetField(name);
            if (!child)
            {
                return false;
            }

            if (child.type != JSONObject.Type.STRING)
            {
                return false;
            }

            s = child.str;

            return true;
        }
        public override bool Serialize(string name, ref float f)
        {
            if (!m_jsObj.HasField(name))
            {
                return false;
            }

            JSONObject child = m_jsObj.GetField(name);
            if (!child)
            {
                return false;
            }

            if (child.type != JSONObject.Type.NUMBER)
            {
                return false;
            }

            // The stored number is narrowed to float here, so it can lose precision.
            f = (float)child.n;

            return true;
        }
        public override bool Serialize(string name, ref int i)
        {
            if (!m_jsObj.HasField(name))
            {
                return false;
            }

            JSONObject child = m_jsObj.GetField(name);
            if (!child)
            {
                return false;
            }

            if (child.type != JSONObject.Type.NUMBER)
            {
                return false;
            }

            // The cast truncates toward zero, so a stored 3.9 is read as 3 and -3.9 as -3; the
            // long overload below truncates the same way.
            i = (int)child.n;

            return true;
        }
        public override bool Serialize(string name, ref long i)
        {
            if (!m_jsObj.HasField(name))
            {
                return false;
            }

            JSONObject child = m_jsObj.GetField(name);
            if (!child)
            {
                return false;
            }

            if (child.type != JSONObject.Type.NUMBER)
            {
                return false;
            }

            i = (long)child.n;

            return true;
        }
        public override bool Serialize(string name, ref JSONObject jso)
        {
            if (!m_jsObj.HasField(name))
            {
                return false;
            }

            JSONObject child = m_jsObj.GetField(name);
            if (!child)
            {
                return false;
            }

            // Arrays are accepted as well as objects; jso receives the child itself, which is
            // still part of m_jsObj.
            if (child.type != JSONObject.Type.OBJECT && child.type != JSONObject.Type.ARRAY)
            {
                return false;
            }

            jso = child;

            return true;
        }



        public int ReadInteger(string name, int def)
        {
            int temp = 0;
            // The starting value of temp never reaches the caller, because def is returned
            // whenever Serialize reports false.
            if (Serialize(name, ref temp))
            {
                return temp;
            }
            else
            {
                return def;
            }
        }
        public long ReadLong(string name, long def)
        {
            long temp = 0;
            if (Serialize(name, ref temp))
            {
                return temp;
            }
            else
            {
                return def;
            }
        }
        public string ReadString(string name, string def)
        {
            string temp = string.Empty;
            if (Serialize(name, ref temp))
            {
                return temp;
            }
            else
            {
                return def;
            }
        }
        public float ReadFloat(string name, float def)
        {
            float temp = 0.0F;
            if (Serialize(name, ref temp))
            {
                return (float)temp;
            }
            else
            {
                return def;
            }
        }
        public JSONObject ReadObject(string name)
        {
            // If the field is missing or is not an object or array, Serialize leaves temp alone,
            // so the caller gets this new JSONObject instead of null.
            JSONObject temp = new JSONObject();
            Serialize(name, ref temp);
            return temp;
        }

    }
}
