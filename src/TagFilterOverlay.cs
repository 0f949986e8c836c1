/*
 * Builds the tag filter list once from the static allTags set. The set is copied, sorted and
 * cleared. Then a separator and a tag entry are created under content for each tag except the
 * store tags. Later enables skip the build because tagListReady stays true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TagFilterOverlay : OverlayBaseController
{
    public GameObject tagObject, separatorObject;
    public RectTransform content;
    
    /// <summary>
    /// Must be non-null by the first enable.
    /// </summary>
    public static HashSet<string> allTags;
    bool tagListReady = false;
    
    GameObject thisTag, thisSeparator;
    
    string[] sortedTags;
    string[] storeTags = new string[] {"ARTIST", "BRAND", "GENRE"};

    void OnEnable()
    {
        if (tagListReady)
            return;

        sortedTags = allTags.ToArray();
        Array.Sort(sortedTags);
        // Cleared after copying, and the list is never rebuilt, so tags added later do not appear.
        allTags.Clear();
        
        for (int i=0; i < sortedTags.Length; i++)
        {
            // hide tags from the store section
            if (storeTags.Contains(sortedTags[i])) continue;
            
            // Each tag is preceded by its own separator; SetParent with false keeps each prefab's
            // local layout.
            thisSeparator = Instantiate(separatorObject);
            thisSeparator.transform.SetParent(content, false);
            
            thisTag = Instantiate(tagObject);
            // Each entry stores its tag on its TagObject and also shows it as its label.
            thisTag.GetComponent<TagObject>().tag = sortedTags[i];
            thisTag.GetComponent<Text>().text = sortedTags[i];
            thisTag.transform.SetParent(content, false);
        }

        tagListReady = true;
    }
}
