/*
 * Picks one story text for the current island's biome and reveals it gradually. Each pair of
 * related biomes shares one folder under Resources/story. A per-folder counter in PlayerPrefs
 * cycles through that folder's assets on each visit, and a coroutine then reveals the text over 4
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StoryMessage : MonoBehaviour {

    public TextMeshProUGUI storyText;
    
	void Start () {
        BiomeEnum biome = TerrainManager.instance.biome;
        string storyResourcesKey = string.Empty;

        // The key doubles as the Resources subfolder name and as the prefix of the PlayerPrefs
        // counter.
        if (biome == BiomeEnum.FLORID_PEAKS || biome == BiomeEnum.FLORID_VALE)
        {
            storyResourcesKey = "1";
        }
        else if (biome == BiomeEnum.GOLDEN_FOREST || biome == BiomeEnum.GOLDEN_WASTE)
        {
            storyResourcesKey = "2";
        }
        else if (biome == BiomeEnum.MOTTLED_SWAMP || biome == BiomeEnum.MOTTLED_SLAG)
        {
            storyResourcesKey = "3";
        }
        else if (biome == BiomeEnum.SINKING_WOOD || biome == BiomeEnum.SINKING_CLIFFS)
        {
            storyResourcesKey = "4";
        }
        else if (biome == BiomeEnum.GASPING_BURROWS)
        {
            storyResourcesKey = "5";
        }

        TextAsset[] storyAssets = Resources.LoadAll<TextAsset>(@"story/"+storyResourcesKey);

        if (storyAssets.Length ==0)
        {
            // An empty folder logs an error and leaves the text and reveal untouched.
            Debug.LogError("No story assets found in story Resource folder: "+storyResourcesKey);
            return;
        }

        // iterate through assets on PlayerPrefs via the biome key
        int index = PlayerPrefs.GetInt(storyResourcesKey + "_story", 0) % storyAssets.Length;

        // set the story message
        storyText.text = storyAssets[index].text;
        // The stored value is the next index, and it wraps only when read back; with 3 assets, a
        // stored 5 shows asset 2 and then stores 3.
        PlayerPrefs.SetInt(storyResourcesKey + "_story", ++index);

        StartCoroutine(RevealText());
	}

    IEnumerator RevealText()
    {
        // The reveal length is taken from the string once, before the loop starts.
        float maxChar = (float)storyText.text.Length;

        float maxTime = 4;
        float time = 0;
        while (time <= maxTime)
        {
            time += Time.deltaTime;
            // The visible count rises linearly with time; for 200 characters, 1 second in gives
            // 50, and the loop ends after time passes 4.
            storyText.maxVisibleCharacters = (int)(time / maxTime * maxChar);

            yield return null;
        }
    }
}
