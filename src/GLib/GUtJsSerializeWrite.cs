/*
 * Writes caller values into a JSONObject as named fields, the writing counterpart of the reader.
 * Code that calls Serialize can therefore either save or load, depending on which instance it is
 * given. Each overload hands its value to AddField and reports true; the ref arguments are only
 * read and are never changed.
 */
namespace GLib
{
    public class GUtJsSerializeWrite : GUtJsSerializer
    {
        public GUtJsSerializeWrite()
        {
        }
        public GUtJsSerializeWrite(JSONObject jso)
        {
            m_jsObj = jso;
        }

        public override bool WriteMode()
        {
            return true;
        }

        public override bool Serialize(string name, ref bool b)
        {
            // Returning true regardless keeps the read-style success check in shared code from
            // stopping a write.
            m_jsObj.AddField(name, b);
            return true;
        }
        public override bool Serialize(string name, ref string s)
        {
            m_jsObj.AddField(name, s);
            return true;
        }
        public override bool Serialize(string name, ref float f)
        {
            m_jsObj.AddField(name, f);
            return true;
        }
        public override bool Serialize(string name, ref int i)
        {
            m_jsObj.AddField(name, i);
            return true;
        }
        /// <summary>
        /// The long goes in as a whole number field, the NUMBER type the reader's long overload
        /// expects.
        /// </summary>
        public override bool Serialize(string name, ref long i)
        {
            m_jsObj.AddField(name, i);
            return true;
        }
        public override bool Serialize(string name, ref JSONObject jso)
        {
            m_jsObj.AddField(name, jso);
            return true;
        }
    }
}
