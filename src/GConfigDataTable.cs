/*
 * A named table of records of type T, parsed by FileHelpers from text assets in Resources. It can
 * be indexed by the value of a field. Loading runs in this order: BeginLoadAppend clears the
 * table, each LoadFromAssetPath appends records, and EndLoadAppend sets count and calls
 * OnDataLoaded. A subclass can call RebuildIndexField from OnDataLoaded so that FindRecordByIndex
 * works.
 */
using System.Collections.Generic;
using FileHelpers;
using UnityEngine;

public interface IConfigDataTable
{
    void BeginLoadAppend();
    void LoadFromAssetPath(string path);
    void EndLoadAppend();
    string GetName();
    void Clear();
}

public class GConfigDataTable<T> : IConfigDataTable where T : class
{
    protected List<T> records = new List<T>();
    public int count;
    private string name;
    private Dictionary<string, Dictionary<object, T>> indexes = new Dictionary<string, Dictionary<object, T>>();

    public GConfigDataTable(string name)
    {
        this.name = name;
    }

    public void BeginLoadAppend()
    {
        Clear();
    }

    public void LoadFromAssetPath(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        records.AddRange(new FileHelperEngine<T>().ReadString(asset.text));
    }

    public void EndLoadAppend()
    {
        count = records.Count;
        OnDataLoaded();
    }

    public string GetName()
    {
        return name;
    }

    public void Clear()
    {
        records.Clear();
        indexes.Clear();
        count = 0;
    }

    protected virtual void OnDataLoaded()
    {
    }

    protected void RebuildIndexField<TKey>(string field)
    {
        // The field must be a public instance field of T whose type is TKey; otherwise the lookup
        // or the cast fails.
        var info = typeof(T).GetField(field);
        var index = new Dictionary<object, T>();
        foreach (T record in records)
        {
            // Keys are boxed, so lookups only match a key of the same type. When records share a
            // value, the last one read wins.
            index[(TKey) info.GetValue(record)] = record;
        }
        indexes[field] = index;
    }

    public T FindRecordByIndex<TKey>(string field, TKey key)
    {
        Dictionary<object, T> index;
        T record;
        // Returns null if the field was never indexed or no record has that key.
        if (indexes.TryGetValue(field, out index) && index.TryGetValue(key, out record))
        {
            return record;
        }
        return null;
    }
}
