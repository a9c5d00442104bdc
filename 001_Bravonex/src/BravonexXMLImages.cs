/*
 * Maps image keys to XML elements and turns a found element into an image object through
 * ImageFactory. Parse reads the root's children: each "object" element registers its children
 * under "objectName:key", and every other child is stored under its own key. Lookups throw when
 * the key is null or absent, and adding a key twice throws. Awake must create the table before
 * Parse runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Linq;
using Bravonex;
using ObjectModel;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

public class BravonexXMLImages : BravonexBehaviour {
  private Dictionary<string, XElement> images;

  public XElement FindImage(string key) {
    if (key == null) {
      throw new Exception("No key was found on fetching image.");
    }
    XElement image = null;
    if (!images.TryGetValue(key, out image)) {
      throw new Exception("No such image:" + key + " in images table.");
    }
    return image;
  }

  public XElement FindImage(string key, string objectName) {
    if (objectName == null) {
      return FindImage(key);
    }
    // A key "face" in object "hero" is looked up as "hero:face", the same form Parse stores.
    return FindImage(objectName + ":" + key);
  }

  public ImageInterface LoadImage(string key) {
    return ImageFactory.Create(FindImage(key), ImageManager);
  }

  public ImageInterface LoadImage(string key, string objectName) {
    return ImageFactory.Create(FindImage(key, objectName), ImageManager);
  }

  private void AddImage(string key, XElement image) {
    // Null elements are ignored rather than stored.
    if (image != null) {
      if (images.ContainsKey(key)) {
        throw new Exception("Duplicate image:" + key);
      }
      images.Add(key, image);
    }
  }

  private void AddImageInterface(XElement image, string name) {
    if (image != null) {
      AddImage(name, image);
    }
  }

  private void AddImageInterface(XElement image, string objectName, string name) {
    if (image != null) {
      AddImage(objectName + ":" + name, image);
    }        
  }

  public void Parse(XDocument doc) {
    var root = doc.Root;
    var objects = from obj in root.Elements() where obj.Name == "object"
               select new { Name = obj.AttributeNNStrictString("name"), Images = obj.Elements() };
    foreach (var obj in objects) {
        // Every child element of an object is registered, keyed by its key attribute.
        foreach(var elem in obj.Images) {
         AddImageInterface(elem, obj.Name, elem.AttributeNNString("key"));
        }
    }

    var normalImages = from e in root.Elements() where e.Name != "object"
                  select e;
    foreach (var elem in normalImages) {
      AddImageInterface(elem, elem.AttributeNNString("key"));
    }
  }

  void Awake() {
    images = new Dictionary<string, XElement>();
  }
}
