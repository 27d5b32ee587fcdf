/*
 * Shows short-lived item effects by reusing child objects. Each public method names an effect and
 * a position. Use then finds an inactive child with that name, or creates one with an Image,
 * places it in this object's local space and turns it on. A coroutine turns it off again after the
 * given time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace RALNEZO.MatchPuzzle.Base
{
    /// <summary>
    /// Item effects: each one is a child object with a blank Image, named after the effect, shown at
    /// the position (the board's local space) for a moment and then hidden for reuse.
    /// </summary>
    public class EffectPool : MonoBehaviour
    {
        /// <summary>
        /// Display time for every effect except ItemUltimate, whose caller passes its own time.
        /// </summary>
        const float showTime = 0.3f;

        public void UseItemHorizontal(Vector3 position) { Use("ItemHorizontal", position, showTime); }
        public void UseItemHorizontal3(Vector3 position) { Use("ItemHorizontal3", position, showTime); }
        public void UseItemVertical(Vector3 position) { Use("ItemVertical", position, showTime); }
        public void UseItemVertical3(Vector3 position) { Use("ItemVertical3", position, showTime); }
        public void UseItemBox(Vector3 position) { Use("ItemBox", position, showTime); }
        public void UseItemBoxAndBox(Vector3 position) { Use("ItemBoxAndBox", position, showTime); }
        public void UseItemUltimate(Vector3 position, float activeTime) { Use("ItemUltimate", position, activeTime); }

        // 선은 두 점의 가운데에 표시
        public void UseItemUltimateLine(Vector3 from, Vector3 to)
        {
            // Example: from (0,0) to (100,-40) puts the line at (50,-20).
            Use("ItemUltimateLine", (from + to) * 0.5f, showTime);
        }

        void Use(string effectName, Vector3 position, float time)
        {
            GameObject effect = null;
            for (int i = 0; i < transform.childCount && effect == null; i++) {
                GameObject child = transform.GetChild(i).gameObject;
                // Only inactive children match, so two ItemHorizontal effects within 0.3 s use two
                // objects, and the pool grows to the most same-named effects shown at once.
                if (!child.activeSelf && child.name == effectName) effect = child;
            }
            if (effect == null) {
                effect = new GameObject(effectName);
                effect.AddComponent<Image>();
                // Passing false keeps the new object's local values, so the localPosition set
                // below is in this object's space.
                effect.transform.SetParent(transform, false);
            }
            effect.transform.localPosition = position;
            effect.SetActive(true);
            StartCoroutine(Hide_C(effect, time));
        }

        IEnumerator Hide_C(GameObject effect, float time)
        {
            yield return new WaitForSeconds(time);
            effect.SetActive(false);
        }
    }
}
