/*
 * Fills a scroll list from data objects: each added item gets a copy of ItemPrefab under
 * Container, and its string and Texture2D fields are copied by name into child Text and Image
 * components. Item and instance are kept as pairs so UpdateItems can re-apply the data and Clear
 * can destroy every instance.
 */
using System.Collections.Generic;
using System.Linq;
using LanmeTia.Reflection;
using LanmeTia.GameObjects;
using UnityEngine;
using UnityEngine.UI;
using ralviRen;

public abstract class ScrollItemFeeder<T> : MonoBehaviour
{
    public GameObject ItemPrefab;

    public MonoBehaviour Container;

    protected struct Data
    {
        public T content;
        public GameObject instance;

        public Data(T content, GameObject instance)
        {
            this.content = content;
            this.instance = instance;
        }
    }

    protected List<Data> Items = new List<Data>();

    public void Clear()
    {
        foreach (var item in Items)
        {
            Destroy(item.instance);
        }
        Items.Clear();
    }

    public void UpdateItems()
    {
        foreach (var item in Items)
        {
            InitPrefab(item.instance, item.content);
        }
    }

    protected virtual void InitPrefab(GameObject target, T item)
    {
        SetValues(target, item);
    }

    public void AddItems(IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            AddItem(item);
        }
    }

    public void AddItem(T item)
    {
        var obj = ralviRenTools.AddChild(Container.gameObject, ItemPrefab);

        Items.Add(new Data(item, obj));
        InitPrefab(obj, item);
    }

    /// <summary>
    /// Other field types are ignored. E.g. a field Name holding "Sword" is written to the child
    /// Text looked up with key "Name".
    /// </summary>
    protected void SetValues(GameObject target, T item)
    {
        var fields = item.LUGetType().GetFields();
        foreach (var field in fields)
        {
            var name = field.Name;
            if (field.FieldType == typeof(string))
            {
                var value = field.GetValue(item) as string;
                SetString(target, name, value);
            }
            else if (field.FieldType == typeof(Texture2D))
            {
                var value = field.GetValue(item) as Texture2D;
                SetTexture(target, name, value);
            }
        }
    }

    protected void SetTexture(GameObject target, string key, Texture2D value)
    {
        if (string.IsNullOrEmpty(key) || value == null) return;
        
        var image = target.GetComponentsInChildren<Image>(key).FirstOrDefault();
        if (image)
        {
            // The sprite covers the whole texture with a centered pivot.
            image.sprite = Sprite.Create(value, new Rect(0,0,value.width,value.height), new Vector2(0.5f, 0.5f));
        }
    }

    protected void SetString(GameObject target, string key, string value)
    {
        // Skipping null or empty values means UpdateItems leaves the earlier text in place rather
        // than clearing it.
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) return;

        var text = target.GetComponentsInChildren<Text>(key).FirstOrDefault();
        if (text)
        {
            text.text = value;
        }
    }
}
