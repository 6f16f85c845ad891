/*
 * Uses DOTween to play the fly-in for a gained buff. The matching icon pops up from scale zero at
 * the start point, then moves to the end point over 0.5 s while rocking and shrinking away over
 * 0.8 s, and then hides.
 */
using UnityEngine;
using DG.Tweening;

public class BuffAnim : MonoBehaviour {

    private Transform atk;
    private Transform aspd;
    private Transform crystal;
    private Transform resistance;
    private Transform curShowBuff;  //需要关闭dotween动画，所以需要提前保存

    public void PlayAnim(int buffIndex, Vector3 startPos, Vector3 endPos)
    {
        // Children are found on the first call only; a null atk means they are not cached yet.
        if(atk == null)
        {
            atk = transform.Find("atk");
            aspd = transform.Find("aspd");
            crystal = transform.Find("crystal");
            resistance = transform.Find("resistance");
        }
        switch (buffIndex)
        {
            case 0:
                curShowBuff = atk;
                break;
            case 1:
                curShowBuff = aspd;
                break;
            case 2:
                curShowBuff = crystal;
                break;
            case 3:
                curShowBuff = resistance;
                break;
        }
        // Resets scale and rotation, since an earlier run may have left them partway through a
        // tween.
        curShowBuff.position = startPos;
        curShowBuff.localScale = Vector3.zero;
        curShowBuff.eulerAngles = Vector3.zero;
        curShowBuff.gameObject.SetActive(true);
        gameObject.SetActive(true);
        // The callbacks keep this run's icon, so a newer PlayAnim call before they fire does not
        // redirect them; only the newest run hides the whole effect.
        Transform buff = curShowBuff;
        buff.DOScale(1, 0.3f).SetEase(Ease.InOutQuad).onComplete = () =>
         {
             buff.DOMove(endPos, 0.5f);
             // Endless yoyo rocking toward 180 degrees, killed in the final callback.
             var loop = buff.DORotate(new Vector3(0, 0, 180), 0.15f).SetLoops(-1, LoopType.Yoyo);
             buff.DOScale(0, 0.8f).onComplete = () =>
             {
                 if (buff == curShowBuff) gameObject.SetActive(false);
                 buff.gameObject.SetActive(false);
                 loop.Kill();
             };
         };
    }
}
