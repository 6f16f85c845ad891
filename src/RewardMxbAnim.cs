/*
 * Plays a reward animation each time the object is enabled. Three child images spread to fixed
 * anchored positions, then fly to the gem panel button while shrinking. The object destroys itself
 * once the shrink ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RewardMxbAnim : MonoBehaviour {

    private Image[] images;

    private RectTransform gemPanelBtn;

    private void OnEnable() {
        // images stays null until the first enable, so the lookups run only once; the code indexes
        // three children, so at least three must exist.
        if (images == null) {
            images = new Image[transform.childCount];

            for (sbyte i = 0; i < images.Length; i++) {
                images[i] = transform.GetChild(i).GetComponent<Image>();
            }

            gemPanelBtn = transform.parent.Find("operatePanel/bottomBar/gemPanelBtn").GetComponent<RectTransform>();
        }

        images[0].rectTransform.DOAnchorPos(new Vector2(60, 160), 0.3f);
        images[1].rectTransform.DOAnchorPos(new Vector2(150, 200), 0.3f);
        // Only the third spread tween's completion starts the second phase; all three spread
        // tweens share the 0.3 second duration.
        images[2].rectTransform.DOAnchorPos(new Vector2(230, 150), 0.3f).onComplete = () => {
            images[0].rectTransform.DOMove(gemPanelBtn.position, 0.7f);
            images[1].rectTransform.DOMove(gemPanelBtn.position, 0.7f);
            images[2].rectTransform.DOMove(gemPanelBtn.position, 0.7f);

            images[0].rectTransform.DOScale(0, 1);
            images[1].rectTransform.DOScale(0, 1);
            // Scaling lasts 1 second while the move lasts 0.7, so the images reach the button and
            // then finish shrinking before the object is destroyed.
            images[2].rectTransform.DOScale(0, 1).onComplete = () => {
                Destroy(gameObject);
            };
        };
    }
}
