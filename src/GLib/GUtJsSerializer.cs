/*
 * Base type for paired JSON readers and writers that share one set of Serialize overloads over the
 * public m_jsObj. Make picks the writer when bWrite is true and the reader otherwise, wrapping the
 * given JSONObject in either case. WriteMode lets shared code tell which of the two it holds.
 */
namespace GLib
{
    public abstract class GUtJsSerializer
    {
        /// <summary>
        /// Each instance starts with its own new JSONObject, which the constructors taking a
        /// JSONObject replace with the given one.
        /// </summary>
        public JSONObject m_jsObj = new JSONObject();


        public static GUtJsSerializer Make(JSONObject jso, bool bWrite)
        {
            if (bWrite)
            {
                return new GUtJsSerializeWrite(jso);
            }
            else
            {
                return new GUtJsSerializeRead(jso);
            }
        }
        public abstract bool WriteMode();

        public abstract bool Serialize(string name, ref bool b);
        public abstract bool Serialize(string name, ref string s);
        public abstract bool Serialize(string name, ref float f);
        public abstract bool Serialize(string name, ref int i);
        public abstract bool Serialize(string name, ref long i);
        public abstract bool Serialize(string name, ref JSONObject jso);
    }
}
