/*
 * Slides a panel between startPosition when folded and endPosition when unfolded. One timer runs
 * between 0 and foldingTime plus both delays. Update moves the timer toward one end according to
 * folded, and UpdateElementPosition turns it into a clamped lerp fraction. Flipping folded partway
 * reverses the slide from its current point.
 */
using UnityEngine;

/// <summary>  
///  Скрипт открытия/закрытия панельки снизу
/// </summary> 
public class FoldController : MonoBehaviour
{
    [SerializeField]
    public bool folded = true;

    [SerializeField]
    float foldingTime = 0.8f;

    [SerializeField]
    float startDelay = 0.1f;

    [SerializeField]
    float endDelay = 0.1f;

    [SerializeField]
    Vector3 startPosition = Vector3.zero;

    [SerializeField]
    Vector3 endPosition = Vector3.up;

    float timer = 0;

	void Start()
    {
        // Не используем анимацию, выствляем или в начальное
        // положение, или в конечное
        if (folded)
        {
            timer = 0;
            UpdateElementPosition(0);
        }
        else
        {
            timer = foldingTime + startDelay + endDelay;
            UpdateElementPosition(1);
        }
    }

	void UpdateElementPosition(float anim = 0)
    {
        // Ограничение параметра анимации
		anim = Mathf.Max(0, anim);
        anim = Mathf.Min(1, anim);

        // Текущее положение
        transform.localPosition = Vector3.Lerp(startPosition, endPosition, anim);
    }
    
    void Update()
    {
        if (folded)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;

                if (timer < 0)
                {
                    // Анимация закончена, ставим в начальное положение
                    timer = 0;
                }

                // anim = (timer - startDelay) / foldingTime, clamped to 0–1. With the defaults
                // 0.8, 0.1 and 0.1 the span is 1.0, and a timer of 0.5 gives 0.5. A timer at or
                // below 0.1, or at or above 0.9, holds an end, which is how the delays pause the
                // panel.
                UpdateElementPosition((timer - startDelay) / foldingTime);
            }
        }
        else
        {
            if (timer < foldingTime + startDelay + endDelay)
            {
                timer += Time.deltaTime;

                if (timer > foldingTime + startDelay + endDelay)
                {
                    // Анимация закончена, ставим в конечное положение
                    timer = foldingTime + startDelay + endDelay;
                }

                UpdateElementPosition((timer - startDelay) / foldingTime);
            }
        }
    }
}
