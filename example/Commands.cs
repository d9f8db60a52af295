using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Commands
{
    public const float Step = 1f / 30f;
    const string Usage = "commands: wait S | down X Y | move X Y | up | pointer NAME down|click | button Type.Method [n] | screen | post PATH k=v... | get PATH k=v... | quit";

    public static bool Run(string line, TextWriter output)
    {
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return true;
        }
        try
        {
            switch (a[0])
            {
                case "quit":
                    return false;
                case "wait":
                    Wait(F(a[1]));
                    return true;
                case "down":
                case "move":
                case "up":
                    if (a[0] != "up")
                    {
                        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(F(a[1]), F(a[2]), 0));
                    }
                    if (a[0] != "move")
                    {
                        Host.PressMouse(a[0] == "down");
                    }
                    Host.RunFrame(Step);
                    return true;
                case "pointer" when a[2] == "down" || a[2] == "click":
                    Pointer(a[1], a[2] == "click", output);
                    return true;
                case "button":
                    Button(a[1], a.Length > 2 ? (int?)int.Parse(a[2]) : null, output);
                    return true;
                case "screen":
                    Screen(output);
                    return true;
                case "post":
                case "get":
                    Request(a[0] == "post", a[1], a.Skip(2), output);
                    return true;
            }
        }
        catch (IndexOutOfRangeException)
        {
        }
        catch (FormatException)
        {
        }
        catch (TargetParameterCountException)
        {
        }
        catch (ArgumentException)
        {
        }
        output.WriteLine(Usage);
        return true;
    }

    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static string F2(float f)
    {
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }

    public static void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds / Step); i > 0; i--)
        {
            Host.RunFrame(Step);
        }
    }

    static void Pointer(string name, bool click, TextWriter output)
    {
        var go = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Select(c => c.gameObject)
            .FirstOrDefault(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)"));
        if (go == null)
        {
            output.WriteLine("no object " + name);
            return;
        }
        EventSystem.current.pointerOverUI = true;
        Action deliver = () =>
        {
            foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.gameObject == go))
            {
                if (click && c is IPointerClickHandler clickHandler)
                {
                    clickHandler.OnPointerClick(new PointerEventData(EventSystem.current));
                }
                else if (!click && c is IPointerDownHandler downHandler)
                {
                    downHandler.OnPointerDown(new PointerEventData(EventSystem.current));
                }
            }
        };
        Host.Tick += deliver;
        Host.RunFrame(Step);
        Host.Tick -= deliver;
        EventSystem.current.pointerOverUI = false;
    }

    static void Button(string typeAndMethod, int? arg, TextWriter output)
    {
        int dot = typeAndMethod.LastIndexOf('.');
        Type type = typeof(GamePlayController).Assembly.GetType(typeAndMethod.Substring(0, Math.Max(dot, 0)));
        var target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => type != null && type.IsInstanceOfType(c));
        MethodInfo method = type?.GetMethod(typeAndMethod.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance);
        if (target == null || method == null)
        {
            output.WriteLine("no button " + typeAndMethod);
            return;
        }
        try
        {
            method.Invoke(target, arg.HasValue ? new object[] { arg.Value } : null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        Host.RunFrame(Step);
    }

    static void Screen(TextWriter output)
    {
        output.WriteLine("scene: " + Scenes.Current);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            if (text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
            {
                output.WriteLine(text.name + ": " + text.text.Replace("\n", "\\n"));
            }
        }
        foreach (var plant in UnityEngine.Object.FindObjectsOfType<Plant>())
        {
            if (plant.gameObject.activeInHierarchy)
            {
                output.WriteLine("plant slot " + Slot(plant.transform.position) + " id " + PrefabID(plant.name)
                    + " hp " + F2(plant.CurrentHP) + " " + plant.CurrentStatus);
            }
        }
        foreach (var undead in UnityEngine.Object.FindObjectsOfType<Undead>())
        {
            if (undead.gameObject.activeInHierarchy)
            {
                output.WriteLine("undead " + PrefabID(undead.name) + " x " + F2(undead.transform.position.x)
                    + " hp " + F2(undead.CurrentHP) + " " + undead.CurrentStatus);
            }
        }
        foreach (var tree in UnityEngine.Object.FindObjectsOfType<MotherTree>())
        {
            if (tree.gameObject.activeInHierarchy)
            {
                output.WriteLine("mothertree " + PrefabID(tree.name) + " hp " + F2(tree.CurrentHP));
            }
        }
        var home = Scenes.MotherContainer;
        for (int i = 0; Scenes.Current == SceneName.Home && home != null && i < home.childCount; i++)
        {
            output.WriteLine("mothertree " + PrefabID(home.GetChild(i).name));
        }
    }

    public static string PrefabID(string name)
    {
        return new string(name.Replace("(Clone)", "").Where(char.IsDigit).ToArray());
    }

    static int Slot(Vector3 pos)
    {
        var slots = Scenes.PlantSlots == null ? null : Scenes.PlantSlots.slots;
        if (slots == null)
        {
            return -1;
        }
        int best = 0;
        for (int i = 1; i < slots.Count; i++)
        {
            if (UtilFunctions.DistanceIgnoreZ(pos, slots[i].position) < UtilFunctions.DistanceIgnoreZ(pos, slots[best].position))
            {
                best = i;
            }
        }
        return best;
    }

    static void Request(bool post, string path, IEnumerable<string> fields, TextWriter output)
    {
        var data = new Dictionary<string, object>();
        foreach (var field in fields)
        {
            int eq = field.IndexOf('=');
            string value = eq < 0 ? "" : field.Substring(eq + 1);
            data[eq < 0 ? field : field.Substring(0, eq)] = value.Length == 0 ? null : value;
        }
        object box = ShownBox();
        object reply = null;
        bool done = false;
        Action<object> back = r => { reply = r; done = true; };
        if (path == HttpConstant.LoginPath)
        {
            Send<BaseHTTPHandler<LoginResponse>>(post, path, data, back);
        }
        else if (path == HttpConstant.JoinGamePath)
        {
            Send<BaseHTTPHandler<JoinGameResponse>>(post, path, data, back);
        }
        else
        {
            Send<BaseHTTPHandler<BaseHTTPResponse>>(post, path, data, back);
        }
        for (int i = 0; i < 180 && !done && ShownBox() == box; i++)
        {
            Host.RunFrame(Step);
            System.Threading.Thread.Sleep(33);
        }
        output.WriteLine(done ? JsonUtility.ToJson(reply) : "no reply");
    }

    static object ShownBox()
    {
        var box = UnityEngine.Object.FindObjectOfType<UIMessageBox>();
        return box == null ? null : typeof(UIMessageBox).GetField("mData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
    }

    static void Send<T>(bool post, string path, Dictionary<string, object> data, Action<object> back)
    {
        Action<T> callback = r => back(r);
        if (post)
        {
            NetworkManager.Instance.DoPostConnect(path, data, callback);
        }
        else
        {
            NetworkManager.Instance.DoGetConnect(path, data, callback);
        }
    }
}
