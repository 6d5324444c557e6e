/*
 * Chooses how a form's fields are encoded when a request is sent, from automatic choice through
 * URL encoding, multipart and raw JSON to Unity.
 */
using BestHTTP.Extensions;

namespace BestHTTP.Forms
{
    /// <summary>
    /// How the form should be submitted.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// Best Http will decide based on the data collected. If there's only 1 string field present it will send it as a RawJSon,
        /// if there's only 1 raw data (byte[]) it will send it as raw, if there's at least one file then will send the fields as multipart.
        /// If none of the above use UrlEncoded form data.
        /// </summary>
        Automatic,

        /// <summary>
        /// Short and simple.
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// Usefull if you want to send files, but not too much.
        /// </summary>
        Multipart,

        /// <summary>
        ///  Send data as a raw json string to the server. 
        /// </summary>
        /// <remarks>
        ///  It's kept for backward compatibility.
        /// </remarks>
        RawJSon,

        /// <summary>
        /// Members take values by position, from Automatic at 0 to Unity at 4, so Automatic is the
        /// default value of a field of this type, and inserting a member before Unity changes
        /// Unity's stored number.
        /// </summary>
        Unity
    };
}
