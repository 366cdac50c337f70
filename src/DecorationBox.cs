/*
 * Maps decoration sprites by name, so that a sprite ID, or a decoration ID looked up through the
 * logic data tables, resolves to a sprite. When no sprite is found, it falls back to a default
 * sprite for the decoration type. Initialize must run before either lookup, because the map is
 * null until then.
 */
using ElneFen.Logic;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

public class DecorationBox : MonoBehaviour
{
    [SerializeField]
    public List<Sprite> DecorationSpriteList; // 리스트

    // 0번은 월페이퍼, 1번은 플로링, 2번은 벽장식, 3번은 깔개, 4번은 가구입니다.
    public Sprite[] DefalutDecoItems; // 기본 아이템

    public Dictionary<string, Sprite> DecoItemSpriteDict;


    public void Initialize()
    {

        DecoItemSpriteDict = new Dictionary<string, Sprite>();

        foreach(Sprite s in DecorationSpriteList)
        {
            // Dictionary.Add throws if two sprites in the list share a name.
            DecoItemSpriteDict.Add(s.name, s);
        }
           
    }

    public Sprite GetDecorationSprite(int id, DecorationType dType)
    {
        DecorationData decoData = null;
        Sprite sprite = null;
        if(LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict.TryGetValue(id, out decoData))
        {
            if (DecoItemSpriteDict.TryGetValue(decoData.SpriteID, out sprite))
            {
                return sprite;
            }     
        }
        // Falls back by the type's value minus one, so a type valued 3 reads index 2. An unknown
        // id and an unknown sprite ID both land here.
        return DefalutDecoItems[(int)dType - 1];
    }

    public Sprite GetDecorationSprite(string spriteID, DecorationType dType)
    {
        Sprite sprite = null;
        if (DecoItemSpriteDict.TryGetValue(spriteID, out sprite))
        {
            return sprite;
        }

        return DefalutDecoItems[(int)dType - 1];
    }
}
