/*
 * Builds signed request URLs for the Amazon product advertising service and runs a two-step lookup
 * as a Unity coroutine. The first step fetches the top-seller list for one browse node, and the
 * second fetches item details for the ASINs that list returns. GetRequestURL fills a query
 * template from a placeholder dictionary and appends an HMAC-SHA256 signature. Initialize calls it
 * once per attempt and retries each step every second until it succeeds. The outcome is shared
 * through the static Result and HasError fields, which the callback reads after both steps finish.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using UnityEngine;

public static class AWSManager
{
    static private System.Text.UTF8Encoding utf8encoding;

    //取得したリザルト
    static public string Result;

    /// <summary>
    /// Set after every request attempt; because Initialize only leaves each retry loop on success,
    /// it is false by the time the callback runs.
    /// </summary>
    static public bool HasError;

    static readonly string requestUrl = "http://ecs.amazonaws.jp/onca/xml?";
    /// <summary>
    /// Parameters are in sorted order and are signed exactly as written, so any added parameter
    /// must keep that order; the bracketed tokens are replaced by GetRequestURL.
    /// </summary>
    static readonly string requestBookTopSellersParameters = "AWSAccessKeyId=[AWSAccessKeyId]&AssociateTag=YOUR_ASSOCIATE_TAG&BrowseNodeId=465392&Operation=BrowseNodeLookup&ResponseGroup=TopSellers&Service=AWSECommerceService&Timestamp=[Timestamp]&Version=2011-08-02";
    static readonly string requestBookDataParameters = "AWSAccessKeyId=[AWSAccessKeyId]&AssociateTag=YOUR_ASSOCIATE_TAG&ItemId=[ItemId]&Operation=ItemLookup&ResponseGroup=Medium&Service=AWSECommerceService&Timestamp=[Timestamp]&Version=2011-08-02";
    static readonly string accessKey = "YOUR_AWS_ACCESS_KEY_ID";
    static readonly string secretKey = "YOUR_AWS_SECRET_KEY";

    /// <summary>
    /// Replaces each dictionary key found in the template with its value, which callers must
    /// already have percent-escaped. It then signs the text made of GET, host, path and query
    /// joined by newlines, which is the string the service rebuilds to check the request.
    /// </summary>
    public static string GetRequestURL(string parameters, Dictionary<string, string> values)
    {
        string p = parameters;
        
        foreach (KeyValuePair<string, string> value in values) p = p.Replace(value.Key, value.Value);
        
        string text = "GET\necs.amazonaws.jp\n/onca/xml\n" + p;

        HMACSHA256 crypto = new HMACSHA256(Encoding.ASCII.GetBytes(secretKey));

        byte[] hash = crypto.ComputeHash(Encoding.ASCII.GetBytes(text));
        // Base64 output can contain +, / and =, so it is percent-escaped before going into the
        // query.
        string signature = Uri.EscapeDataString(Convert.ToBase64String(hash));

        return requestUrl + p + "&Signature=" + signature;
    }

    /// <summary>
    /// Yields each web request and a one-second pause after any failure, so it must run through
    /// StartCoroutine; the callback fires only after both lookups succeed.
    /// </summary>
    public static IEnumerator Initialize(System.Action callback)
    {
        Dictionary<string, string> dictionaryValues = new Dictionary<string, string>();
        dictionaryValues.Add("[AWSAccessKeyId]", Uri.EscapeDataString(accessKey));
        WWW www;

        do
        {
            // Refreshed on every attempt because the timestamp is part of the signed query; the
            // colons in the UTC time come out escaped as %3A.
            dictionaryValues["[Timestamp]"] = Uri.EscapeDataString(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            www = new WWW(GetRequestURL(requestBookTopSellersParameters, dictionaryValues));
            yield return www;

            HasError = !string.IsNullOrEmpty(www.error);

            if (HasError)
            {
                Debug.LogError("AWSManager.Initialize" + ":" + www.error + ":" + www.text);

                Result = www.error;
                
                yield return new WaitForSeconds (1); // Retry
            }
            else Result = www.text;
        }
        while(HasError);
        

        // XML
        string topSellersASIN = string.Empty;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(Result);
        
        // Joins every ASIN element in document order into one comma list, e.g. A1 and B2 become
        // A1,B2, which escaping turns into A1%2CB2.
        foreach(XmlNode topSellerNode in xmlDoc.GetElementsByTagName("ASIN"))
        {
            if(topSellersASIN != string.Empty) topSellersASIN += ",";
            topSellersASIN += topSellerNode.InnerText;
        }

        // Add is used rather than the indexer because the dictionary is local to this call, so
        // this key is always new here.
        dictionaryValues.Add("[ItemId]", Uri.EscapeDataString(topSellersASIN));
        
        do
        {
            dictionaryValues["[Timestamp]"] = Uri.EscapeDataString(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            www = new WWW(GetRequestURL(requestBookDataParameters, dictionaryValues));
            yield return www;

            HasError = !string.IsNullOrEmpty(www.error);
            
            if (HasError)
            {
                Debug.LogError("AWSManager.Initialize" + ":" + www.error + ":" + www.text);

                Result = www.error;
                
                yield return new WaitForSeconds (1); // Retry
            }
            else Result = www.text;
        }
        while(HasError);

        // At this point Result holds the item-lookup XML that the callback parses.
        callback();
    }
}
