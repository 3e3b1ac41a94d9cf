/*
 * Picks a random theme, or the Inspector's LevelThemeIndex when Testing is set, and assigns its
 * images to the background renderers' main textures, at Start and on each UpdateBackground call,
 * which GameController sends by message. Each theme needs at least as many images as
 * BackgroundObjects.
 */
using UnityEngine;

public class LevelThemeManager : MonoBehaviour
{
    public int LevelThemeIndex;
    public bool Testing;
    [System.Serializable]
    public class LevelThemes
    {
        public string Name;
        public Texture[] BackgroundImages = new Texture[4];
    }

    public LevelThemes[] LevelThemesX = new LevelThemes[2];

    public MeshRenderer[] BackgroundObjects = new MeshRenderer[4];


    void Start ()
    {
        UpdateBackground();

    }
	
	void Update ()
    {
		
	}

    public void UpdateBackground()
    {
        if (Testing == false)
        {
            LevelThemeIndex = Random.Range(0, LevelThemesX.Length);
        }
        for (int i = 0; i< BackgroundObjects.Length; i++)
        {
            BackgroundObjects[i].material.SetTexture("_MainTex", LevelThemesX[LevelThemeIndex].BackgroundImages[i]);
        }
    }
}
