/*
 * Loads book cover textures either from PNG files in a Bookdata folder under the data path or from
 * the image URLs in an Amazon item-lookup response. Awake registers the instance and starts one of
 * the two coroutines depending on LoadFromLocalBookdata; the Amazon path waits for
 * AWSManager.Initialize to call back. Either coroutine then broadcasts
 * OnBookSpineTextureLoadComplete under InteractiveBooksRoot so each Book picks a texture. Textures
 * collect in BookspineTextures, which Book and GetRandomBookSpineTexture index into.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class BookDataManager : MonoBehaviour
{
    private static BookDataManager _instance;
    
    public GameObject InteractiveBooksRoot;

    public int BookTextureSize = 128;

    public enum ImageQuality
    {
        MediumImage,
        /// <summary>
        /// Member names must match XML element names, because LoadTexturesFromAmazonResponse
        /// compares them with child node names.
        /// </summary>
        LargeImage,
    }

    public ImageQuality BookImageQuality;

    // Pattern 2 in place of pattern 1
    public bool LoadFromLocalBookdata;
    
    [NonSerialized] public List<string> Bookspines = new List<string>();
    [NonSerialized] public List<XmlNode> BookdataList = new List<XmlNode>();
    [NonSerialized] public List<Texture2D> BookspineTextures = new List<Texture2D>();
    
    private XmlDocument bookDataXml;

    public static BookDataManager Instance
    {
        get { return _instance;}
    }

    void Awake()
    {
        // Set before any coroutine starts, so Book can reach the lists through Instance once the
        // broadcast arrives.
        _instance = this;

		// Pattern 1: Amazon Top Sellers
        if (!LoadFromLocalBookdata) StartCoroutine(AWSManager.Initialize(OnAWSInitializeComplete));
        // Pattern 2: the PNGs in the Bookdata folder
        else StartCoroutine(LoadTexturesFromLocal());
    }

    void OnAWSInitializeComplete()
    {
        try
        {
            if (!AWSManager.HasError) StartCoroutine(LoadTexturesFromAmazonResponse(AWSManager.Result));
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    // For build settings
    IEnumerator LoadTexturesFromLocal()
    {
        Bookspines.AddRange(Directory.GetFiles(Application.dataPath + "/Bookdata", "*.png", SearchOption.TopDirectoryOnly));

        foreach (string path in Bookspines)
        {
            // The size given here is replaced by the PNG's own size when LoadImage succeeds.
            Texture2D tex = new Texture2D(BookTextureSize, BookTextureSize, TextureFormat.DXT1, false);

            using(BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open)))
            {
                tex.LoadImage(br.ReadBytes((int) br.BaseStream.Length));
                BookspineTextures.Add(tex);
                br.Close();
            }
        }

        yield return new WaitForSeconds (0.01f);
        // DontRequireReceiver lets objects without the handler sit under the root without raising
        // errors.
        InteractiveBooksRoot.BroadcastMessage("OnBookSpineTextureLoadComplete", SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator LoadTexturesFromAmazonResponse(string xml)
    {
        bookDataXml = new XmlDocument();
        bookDataXml.Load(new StringReader(xml));

        // Each Item adds its node even when no texture results, so BookdataList can grow longer
        // than BookspineTextures.
        foreach(XmlNode bookNode in bookDataXml.GetElementsByTagName("Item"))
        {
            BookdataList.Add(bookNode);
            
            foreach(XmlNode node in bookNode.ChildNodes)
            {
                if(node.Name == BookImageQuality.ToString())
                {
                    // The image element's first child carries the download URL.
                    string url = node.FirstChild.InnerText;

                    Texture2D tex = new Texture2D(BookTextureSize, BookTextureSize, TextureFormat.DXT1, false);

                    WWW www = new WWW(url);
                    yield return www;

                    if(string.IsNullOrEmpty(www.error))
                    {
                        www.LoadImageIntoTexture(tex);
                        BookspineTextures.Add(tex);
                    }
                    else
                    {
                        // Leaves only this item's child loop; the next Item is still processed.
                        break;
                    }
                }
            }
        }

        yield return new WaitForSeconds (0.01f);
        InteractiveBooksRoot.BroadcastMessage("OnBookSpineTextureLoadComplete", SendMessageOptions.DontRequireReceiver);
    }

    public Texture2D GetRandomBookSpineTexture()
    {
        // Same bound rule as Book: returns any loaded texture and needs at least one.
        return BookspineTextures[UnityEngine.Random.Range(0, BookspineTextures.Count)];
    }
}
