/*
 * Unpacks a Photon web RPC operation response by reading fixed byte parameter keys into
 * properties. A missing entry leaves the strings and the dictionary null and the return code at
 * -1.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class WebRpcResponse
{
    public WebRpcResponse(OperationResponse response)
    {
        object value;
        response.Parameters.TryGetValue((byte)209, out value);
        this.Name = value as string;

        response.Parameters.TryGetValue((byte)207, out value);
        // A return code that is present is unboxed as a byte, so it must have been sent as a byte.
        this.ReturnCode = (value == null) ? -1 : (byte)value;

        response.Parameters.TryGetValue((byte)208, out value);
        this.Parameters = value as Dictionary<string, object>;

        response.Parameters.TryGetValue((byte)206, out value);
        this.DebugMessage = value as string;
    }

    public string Name { get; private set; }
    public int ReturnCode { get; private set; }
    public string DebugMessage { get; private set; }
    public Dictionary<string, object> Parameters { get; private set; }
    
    public string ToStringFull()
    {
        // The placeholders are out of argument order: {2} is the return code and {1} is the
        // parameter dictionary, giving name=code: params "message".
        return string.Format("{0}={2}: {1} \"{3}\"", Name, SupportClass.DictionaryToString(this.Parameters), this.ReturnCode, this.DebugMessage);
    }
}
