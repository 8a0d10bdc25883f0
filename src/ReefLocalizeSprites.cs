/*
 * Chooses a UISprite's sprite name by language from an inspector array of langId/iconId pairs.
 * Awake rebuilds the pairs into a dictionary, and the choice is applied there and again on each
 * GUIConfig language change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReefLocalizeSprites : MonoBehaviour
{
    public DictionaryFake[] langSpriteIds;
   
    private Dictionary<string,string> dic ;

    /// <summary>
    /// Serializable so Unity shows the pairs in the inspector, which can't edit a Dictionary
    /// directly.
    /// </summary>
    [System.Serializable]
    public struct DictionaryFake
    {
        public string langId;
        public string iconId;
    }


    private void SetDic()
    {

        dic = new Dictionary<string,string>();

        for (int i = 0;i<langSpriteIds.Length;i++)
        {
            // Dictionary.Add throws on a repeated langId, so each language may appear only once in
            // the array.
            dic.Add(langSpriteIds[i].langId, langSpriteIds[i].iconId);
        }

    }
    
    void Awake()
    {
        SetDic();
        SetSprite();

        GUIConfig.AddOnLanguageChangeListener(new GUIConfig.OnLanguageChangeListener(OnLanguageChange));
    }

    void OnDestroy()
    {
        GUIConfig.RemoveOnLanguageChangeListener(new GUIConfig.OnLanguageChangeListener(OnLanguageChange));
    }

    public void SetSprite()
    {
        if (gameObject.GetComponent<UISprite>() != null)
        {
            // A language with no entry keeps the current sprite instead of clearing it; objects
            // without a UISprite are left alone.
            gameObject.GetComponent<UISprite>().spriteName = (dic.ContainsKey(GUIConfig.LangID)) ? dic[GUIConfig.LangID] : gameObject.GetComponent<UISprite>().spriteName;        
        }
    }
    

    private void OnLanguageChange()
    {
        SetSprite();
    }
}
