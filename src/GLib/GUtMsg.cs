/*
 * A message contract with a name, an action URL and a method that serializes into a
 * GUtJsSerializer and returns a bool.
 */
using GLib;
using App;
namespace GLib
{
	public interface GUtMsg
	{
		string MsgName { get; }
		string ActionUrl { get; }
		
		bool Serialize( GUtJsSerializer serial );
	}
}
