/*
 * Plays short frame-by-frame sprite effects at given spots under one container. setContainer must
 * come first: it takes over existing children named Effect0, Effect1 and onward, in order, and
 * hides them. playAtPos reuses the first hidden sprite or creates the next EffectN, then Update
 * advances each active sprite by the Time.time elapsed since its start and hides it after
 * frameCount frames. The effects and startTimes lists are parallel, one entry per sprite at the
 * same index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The merge effect: sprites under a container that step once through their frames, then hide. The
/// sprites are kept and reused, also by the next game's collection.
/// </summary>
public class SpriteAnimationCollection : MonoBehaviour
{
    public string spriteName = "effect_merge_";
    public int frameCount = 6;
    public float frameTime = 0.05f;

    GameObject container;
    float size = 1f;

    List<UISprite> effects = new List<UISprite>();
    List<float> startTimes = new List<float>();

    public void setContainer(GameObject target)
    {
        container = target;

        // The loop stops at the first missing number, so Effect0 and Effect2 without Effect1 take
        // over only Effect0.
        for (Transform effect = target.transform.FindChild("Effect0"); effect != null; effect = target.transform.FindChild("Effect" + effects.Count))
        {
            effects.Add(effect.gameObject.GetComponent<UISprite>());
            startTimes.Add(0);
            effect.gameObject.SetActive(false);
        }
    }

    public void setSize(float value)
    {
        size = value;
    }

    public void playAtPos(Vector3 pos)
    {
        // A sprite hidden by Update or stopAll is reused before a new one is made.
        int index = effects.FindIndex(effect => !effect.gameObject.activeSelf);

        if (index < 0)
        {
            GameObject effect = new GameObject("Effect" + effects.Count);
            effect.transform.parent = container.transform;
            effects.Add(effect.AddComponent<UISprite>());
            startTimes.Add(0);
            index = effects.Count - 1;
        }

        UISprite sprite = effects[index];
        sprite.spriteName = spriteName + "0";
        sprite.transform.localPosition = pos;
        sprite.transform.localScale = new Vector3(size, size);
        sprite.gameObject.SetActive(true);
        startTimes[index] = Time.time;
    }

    void Update()
    {
        for (int i = 0; i < effects.Count; i++)
        {
            if (!effects[i].gameObject.activeSelf)
            {
                continue;
            }

            // With 0.05 seconds a frame, an effect started at 2.0 shows frame 3 at 2.17 and hides
            // from about 2.3, when frame reaches 6.
            int frame = Mathf.FloorToInt((Time.time - startTimes[i]) / frameTime);

            if (frame >= frameCount)
            {
                effects[i].gameObject.SetActive(false);
            }
            else
            {
                effects[i].spriteName = spriteName + frame;
            }
        }
    }

    public void stopAll()
    {
        foreach (UISprite effect in effects)
        {
            effect.gameObject.SetActive(false);
        }
    }
}
