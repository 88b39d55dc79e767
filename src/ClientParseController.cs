/*
 * Wraps the Parse backend calls the lobby makes: reading and saving the player's chosen car on a
 * UserInfo record, joining a Queue, checking the app version and downloading car advert images.
 * Each public method starts a coroutine that polls the returned Task with yield return null every
 * frame, so the main thread is never blocked, and most report back through a caller-supplied
 * callback. The UserInfo object found by a lookup is cached and reused by later saves, and carId
 * and index keep the last results for other controllers to read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorriLix;
using Parse;
using Social = NorriLix.Social;

public class ClientParseController : Singleton<ClientParseController>
{
    /// <summary>
    /// Cached UserInfo row for the current network and user; once it is set, ParseSubmitCarId skips
    /// its lookup and writes to this object.
    /// </summary>
    private ParseObject userInfoParseObj;

    /// <summary>
    /// Filled asynchronously by GetCarAdsImage as each download succeeds, so its count can grow
    /// after ParseGetCarAds has already called back.
    /// </summary>
    private List<Texture2D> carAdsList = new List<Texture2D>();

    private int index;

    /// <summary>
    /// Picks a random loaded advert; Random.Range with int bounds excludes the upper bound, so with
    /// 3 textures it returns index 0, 1 or 2. At least one texture must be loaded, because with an
    /// empty list index 0 is out of range.
    /// </summary>
    public Texture2D GetCarAds()
    {
        return carAdsList[Random.Range(0, carAdsList.Count)];
    }

    private string carId = string.Empty;
    public string CarId
    {
        get { return carId; }
    }

    /// <summary>
    /// True only when the last AddQueue save produced index 1; -1 and every other position give
    /// false.
    /// </summary>
    public bool IsFirstInQueue
    {
        get
        {
            if (index == 1)
                return true;
            else
                return false;
        }
    }

    public void SubmitCarId(string _carId)
    {
        carId = _carId;
        StartCoroutine(ParseSubmitCarId(_carId));
    }

    private IEnumerator ParseSubmitCarId(string _carId)
    {
        string parseClass = "UserInfo";

        if (userInfoParseObj == null)
        {
            ParseQuery<ParseObject> query = ParseObject.GetQuery(parseClass)
                    .WhereEqualTo("network", Social.Network.ToString())
                    .WhereEqualTo("uid", Social.UserID);

            System.Threading.Tasks.Task<ParseObject> task = query.FirstAsync();
            while (!task.IsCompleted) yield return null;
            // An ObjectNotFound fault means the player has no UserInfo row, and the cache stays
            // null so the check below stops the save. Any other fault stops right away.
            if (task.IsFaulted)
            {
                ParseException parseEx = task.Exception.InnerExceptions[0] as ParseException;
                if (parseEx.Code != ParseException.ErrorCode.ObjectNotFound)
                    yield break;
            }
            else
            {
                userInfoParseObj = task.Result;
            }
            if (task.IsCanceled)
                yield break;
        }

        if (userInfoParseObj == null)
            yield break;

        // Marks the record and stores the car id, then waits for the save. The save's outcome is
        // not inspected, so the log line runs whether the save succeeded or faulted.
        System.Threading.Tasks.Task save = null;
        userInfoParseObj["onAndroid"] = "YES";
        userInfoParseObj["carId"] = _carId;
        save = userInfoParseObj.SaveAsync();
        while (save != null && !save.IsCompleted) yield return null;

        Debug.Log("SubmitCarId Finished!");
    }

    public void GetCarId(Social.SocialCallback callback)
    {
        StartCoroutine(ParseGetCarId(callback));
    }

    /// <summary>
    /// Loads the saved car id into carId, then calls the callback at each of its exits. When the
    /// lookup fails, finds no row, or the row holds no usable id, carId falls back to the Id of the
    /// first car in the local CarConfig.
    /// </summary>
    private IEnumerator ParseGetCarId(Social.SocialCallback callback)
    {
        string parseClass = "UserInfo";

        ParseQuery<ParseObject> query = ParseObject.GetQuery(parseClass)
                       .WhereEqualTo("network", Social.Network.ToString())
                       .WhereEqualTo("uid", Social.UserID);

        System.Threading.Tasks.Task<ParseObject> task = query.FirstAsync();
        while (!task.IsCompleted) yield return null;
        if (task.IsFaulted)
        {
            ParseException parseEx = task.Exception.InnerExceptions[0] as ParseException;
            if (parseEx.Code != ParseException.ErrorCode.ObjectNotFound)
            {
                carId = (Local.GetConfig(typeof(CarConfig)) as CarConfig).cars[0].Id;
                if (callback != null)
                    callback();
                yield break;
            }
        }
        else
        {
            userInfoParseObj = task.Result;
        }

        if (userInfoParseObj == null)
        {
            carId = (Local.GetConfig(typeof(CarConfig)) as CarConfig).cars[0].Id;
            if (callback != null)
                callback();
            yield break;
        }

        // Without a carId key, carId keeps whatever value it already had, such as one set by
        // SubmitCarId, and only an empty value triggers the fallback below.
        if (userInfoParseObj.ContainsKey("carId"))
        {
            carId = userInfoParseObj.Get<string>("carId");
            Debug.Log("Has CarId: " + carId);
        }

        if (string.IsNullOrEmpty(carId))
        {
            carId = (Local.GetConfig(typeof(CarConfig)) as CarConfig).cars[0].Id;
        }

        if (callback != null)
            callback();

        Debug.Log("ParseGetCarId " + carId + " Finished!");
    }

    public void AddQueue(Social.SocialSuccessCallback callback)
    {
        StartCoroutine(ParseAddQueue(callback));
    }

    private IEnumerator ParseAddQueue(Social.SocialSuccessCallback callback)
    {
        int session = 0;
        System.Threading.Tasks.Task<string> task = ParseCloud.CallFunctionAsync<string>("getSession", new Dictionary<string, object>());
        while (!task.IsCompleted) yield return null;
        // If getSession faults, session stays 0 and the Queue row is still saved with that value.
        if (!task.IsFaulted)
        {
            session = int.Parse(task.Result);
        }

        string parseClass = "Queue";
        ParseObject parseObj = new ParseObject(parseClass);

        System.Threading.Tasks.Task save = null;
        parseObj["uid"] = Social.UserID;
        parseObj["session"] = session;
        parseObj["pushId"] = Push.playerID;
        save = parseObj.SaveAsync();
        while (save != null && !save.IsCompleted) yield return null;

        if (save.IsFaulted)
            index = -1;
        else
            index = parseObj.Get<int>("index");
        if (callback != null)
        {
            if (save.IsFaulted)
                callback(false);
            else
                callback(true);
        }

        Debug.Log("ParseAddQueue Finished!");
    }

    public void CheckVersion(Social.SocialSuccessCallback callback)
    {
        StartCoroutine(ParseCheckVersion(callback));
    }

    /// <summary>
    /// Reports only whether the checkVersion cloud call faulted. The returned string is not read,
    /// so any reply that did not fault counts as success.
    /// </summary>
    private IEnumerator ParseCheckVersion(Social.SocialSuccessCallback callback)
    {
        Dictionary<string, object> dataDic = new Dictionary<string, object>();
        dataDic.Add("version", AppInfo.Version);
        dataDic.Add("platform", "android");

        System.Threading.Tasks.Task<string> task = ParseCloud.CallFunctionAsync<string>("checkVersion", dataDic);
        while (!task.IsCompleted) yield return null;

        if (callback != null)
        {
            if (task.IsFaulted)
                callback(false);
            else
                callback(true);
        }

        Debug.Log("ParseCheckVersion Finished!");
    }

    public void GetCarAds(Social.SocialCallback callback)
    {
        StartCoroutine(ParseGetCarAds(callback));
    }

    /// <summary>
    /// Lists every CarAds row and starts one download coroutine for each row's image file. The
    /// callback fires as soon as the downloads are started, not when they finish, so GetCarAds()
    /// may find fewer textures than rows at that point.
    /// </summary>
    private IEnumerator ParseGetCarAds(Social.SocialCallback callback)
    {
        string parseClass = "CarAds";

        IEnumerable<ParseObject> parseObjList = null;

        ParseQuery<ParseObject> query = ParseObject.GetQuery(parseClass);
        System.Threading.Tasks.Task<IEnumerable<ParseObject>> task = query.FindAsync();
        while (!task.IsCompleted) yield return null;

        if (task.IsFaulted)
        {
            ParseException parseEx = task.Exception.InnerExceptions[0] as ParseException;
            if (parseEx.Code != ParseException.ErrorCode.ObjectNotFound)
            {
                if (callback != null)
                    callback();
                yield break;
            }
        }
        else
        {
            parseObjList = task.Result;
        }

        if (parseObjList == null)
        {
            if (callback != null)
                callback();
            yield break;
        }

        foreach (ParseObject parseObj in parseObjList)
        {
            ParseFile imgFile = parseObj.Get<ParseFile>("image");
            StartCoroutine(GetCarAdsImage(imgFile.Url.AbsoluteUri));
        }

        if (callback != null)
            callback();

        Debug.Log("ParseGetCarAds Finished!");
    }

    /// <summary>
    /// Adds the texture only when the request reported no error; the WWW object is disposed either
    /// way.
    /// </summary>
    private IEnumerator GetCarAdsImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            carAdsList.Add(www.texture);
        }
        www.Dispose();
    }
}
