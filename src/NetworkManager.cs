/*
 * Sends HTTP requests with BestHTTP and hands the parsed reply to a typed callback. Each call
 * joins the base URI and a path, then adds every parameter as a form field using its ToString
 * text. The two request methods differ only in the HTTP verb. The shared response handler either
 * shows a connection error dialog or parses the reply text as JSON into T with JsonUtility.
 */
using BestHTTP;
using BestHTTP.WebSocket;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkManager : SingletonMonoAwake<NetworkManager>
{
    [SerializeField] private string baseUri = "http://127.0.0.1:2022/";
    public override void OnAwake()
    {
        base.OnAwake();
    }


    public void DoPostConnect<T>(string path, Dictionary<string, object> requestParams, Action<T> callback)
    {
        string uri = baseUri + path;
        Debug.Log("connect to : " + uri);
        var request = new HTTPRequest(new Uri(uri), (req, res) =>
        {
            OnRequestCallBack(req, res, callback);
        });

        if (requestParams != null)
        {
            foreach (var data in requestParams)
            {
                // A null value stops the method before Send, so no request goes out and the
                // callback never runs.
                if (data.Value == null)
                {
                    Debug.LogError("param null : " + data.Key);
                    return;
                }
                Debug.Log("param : " + data.Key + "===" + data.Value.ToString());
                request.AddField(data.Key, data.Value.ToString());
            }
        }

        request.MethodType = HTTPMethods.Post;
        request.Send();
    }



    public void DoGetConnect<T>(string path, Dictionary<string, object> requestParams, Action<T> callback)
    {
        string uri = baseUri + path;
        Debug.Log("connect to : " + uri);
        var request = new HTTPRequest(new Uri(uri), (req, res) =>
        {
            OnRequestCallBack(req, res, callback);
        });

        if (requestParams != null)
        {
            foreach (var data in requestParams)
            {
                if (data.Value == null)
                {
                    Debug.LogError("param null : " + data.Key);
                    return;
                }
                Debug.Log("param : " + data.Key + "===" + data.Value.ToString());
                request.AddField(data.Key, data.Value.ToString());
            }
        }

        request.MethodType = HTTPMethods.Get;
        request.Send();
    }


    private void OnRequestCallBack<T>(HTTPRequest request, HTTPResponse response, Action<T> callback)
    {
        // A null response means no reply arrived. The user sees a dialog whose OK button hides it,
        // and the callback is not called.
        if (response == null)
        {
            UIManager.Instance.ShowDialog(DialogName.UIMessageBox, new MessageBoxData("Ops! Could not connect to server!", true, "OK", () =>
            {
                UIManager.Instance.HideDialog(DialogName.UIMessageBox);
            }, () => { }));
            return;
        }

        Debug.Log(response.DataAsText);
        // Only a missing response is checked here, so any reply text, whatever its status, is
        // parsed and passed on.
        var dataResult = JsonUtility.FromJson<T>(response.DataAsText);
        callback.Invoke(dataResult);
    }



}
