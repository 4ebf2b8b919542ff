/*
 * Scales the object to 1 while fading its CanvasGroup in over one second, then fades it out over
 * two seconds.
 */
using UnityEngine;
using DG.Tweening;

public class TextIntroController : MonoBehaviour
{
    public GameObject microGame;

    void Start()
    {
        DOTween.Sequence()
            .Append(transform.DOScale(1f, 1f))
            .Join(GetComponent<CanvasGroup>().DOFade(1, 1))
            .Append(GetComponent<CanvasGroup>().DOFade(0, 2).SetEase(Ease.InSine));
    }
}
