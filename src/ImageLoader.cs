/*
 * Loads a picture from a remote URL or a local file path through BestHTTP, turns the texture into
 * a Sprite, and keeps the Sprite in a memory cache keyed by that exact string. LoadImage puts the
 * result on an Image and fades it in, while FetchImage only fills the cache for later LoadImage
 * calls. Both callbacks take the key from req.Uri.OriginalString, which is the string handed to
 * the Uri constructor, so a later cache hit needs the identical string. clearMemoryCache drops
 * only entries whose key does not start with "http".
 */
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 过滤图片 Url
/// 远程 URL 或 StreamingAssets 目录下路径
/// </summary>
public class ImageLoader : Singleton<ImageLoader>
{
    /// <summary>
    /// Sprites created from downloaded textures, keyed by the URL string exactly as the caller
    /// passed it.
    /// </summary>
    private readonly Dictionary<string, Sprite> imageMemoryCacheDic;
    /// <summary>
    /// The most recent request made for each Image. An entry leaves only when the same Image is
    /// passed to LoadImage again.
    /// </summary>
    private readonly Dictionary<Image, HTTPRequest> requestDictionary;

    public ImageLoader()
    {
        imageMemoryCacheDic = new Dictionary<string, Sprite>();
        requestDictionary = new Dictionary<Image, HTTPRequest>();
    }

    /// <summary>
    /// 远程图片加载
    /// </summary>
    /// <param name="url"></param>
    /// <param name="image"></param>
    /// <param name="forceNoUseCache"></param>
    public void LoadImage(string url, Image image, bool forceNoUseCache = false)
    {
        if (string.IsNullOrEmpty(url) || image == null)
        {
            return;
        }

        // An older request for this Image is aborted while its State is below Finished. Its
        // callback then sees a non-Finished state and does nothing, so a slow earlier picture
        // cannot overwrite a newer one.
        if (requestDictionary.ContainsKey(image))
        {
            HTTPRequest request = requestDictionary[image];
            if (request.State < HTTPRequestStates.Finished)
            {
                request.Abort();
            }

            requestDictionary.Remove(image);
        }

        // A cache hit is applied at once with no request. forceNoUseCache skips the hit, and the
        // new download replaces the cached Sprite.
        if (imageMemoryCacheDic.ContainsKey(url) && !forceNoUseCache)
        {
            image.sprite = imageMemoryCacheDic[url];
            return;
        }

        //test file for url
        if (!url.StartsWith("http"))
            if (!System.IO.File.Exists(url))
                return;

        // The Image travels in Tag so that ImageDownloaded knows where to put the result.
        var req = new HTTPRequest(new System.Uri(url), ImageDownloaded)
        {
            DisableCache = false,
            Tag = image
        };

        req.Send();
        requestDictionary[image] = req;
    }

    /// <summary>
    /// 只加载不设置
    /// </summary>
    /// <param name="url"></param>
    /// <param name="forceNoUseCache"></param>
    public void FetchImage(string url, bool forceNoUseCache = false)
    {
        if (string.IsNullOrEmpty(url))
            return;

        // Unlike LoadImage, a local path that does not exist still gets a request here when
        // forceNoUseCache is true.
        if (imageMemoryCacheDic.ContainsKey(url) && !forceNoUseCache)
            return;

        //test file for url
        if (!url.StartsWith("http"))
            if (!System.IO.File.Exists(url))
                if (!forceNoUseCache)
                    return;

        // Tag stays null because nothing is assigned. The callback only caches.
        var req = new HTTPRequest(new System.Uri(url), ImageFetched)
        {
            DisableCache = false,
            Tag = null
        };
        req.Send();
    }

    private void ImageFetched(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            if (resp.IsSuccess)
            {
                var key = req.Uri.OriginalString;

                //加载图片后内存缓存
                var tex2D = resp.DataAsTexture2D;
                // A pivot of Vector2.zero places the Sprite's pivot at the texture's bottom-left
                // corner.
                var sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), Vector2.zero);
                if (imageMemoryCacheDic.ContainsKey(key))
                    imageMemoryCacheDic[key] = sprite;
                else
                    imageMemoryCacheDic.Add(key, sprite);
            }
        }
    }

    private void ImageDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            if (resp.IsSuccess)
            {
                var key = req.Uri.OriginalString;
                var image = req.Tag as Image;

                // If the Image was destroyed or deactivated before the reply arrived, the picture
                // is neither shown nor cached.
                if (image != null && image.isActiveAndEnabled)
                {
                    //逻辑设置
                    var tex2D = resp.DataAsTexture2D;
                    var sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), Vector2.zero);
                    image.sprite = sprite;
                    // Textures wider or taller than 750 px, for example 1024x512, are logged as a
                    // warning but still used.
                    if (tex2D.width > 750 || tex2D.height > 750)
                    {
                        Debug.LogWarning($"url={key}    {tex2D.width}x{tex2D.height}");
                    }

                    // DOComplete first finishes any tween still running on this Image.
                    // DOFade(0).From(false) then animates alpha from an absolute 0 up to the
                    // Image's current alpha over 0.5 s.
                    image.DOComplete();
                    image.DOFade(0, 0.5f).From(false).SetAutoKill();

                    //加载图片后内存缓存
                    if (imageMemoryCacheDic.ContainsKey(key))
                        imageMemoryCacheDic[key] = sprite;
                    else
                        imageMemoryCacheDic.Add(key, sprite);
                }
            }
        }
    }

    /// <summary>
    /// 清理内存中的图片Cache
    /// </summary>
    public void clearMemoryCache()
    {
        // Keys are collected first and removed afterwards, because removing from a Dictionary
        // while enumerating it throws.
        var needRemoveKey = new List<string>();
        foreach (var item in imageMemoryCacheDic)
        {
            // Only local-file entries are destroyed and forgotten. Remote entries stay cached.
            if (!item.Key.StartsWith("http"))
            {
                Object.DestroyImmediate(item.Value.texture);
                Object.DestroyImmediate(item.Value);
                needRemoveKey.Add(item.Key);
            }
        }

        foreach (var key in needRemoveKey) imageMemoryCacheDic.Remove(key);
    }
}
