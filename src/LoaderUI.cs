/*
 * Fades a black image in and out over 0.4 seconds through Timer, calling the BaseUI callback when
 * each fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderUI : BaseUI
{
	const float showTime = 0.4f;
	[SerializeField] private Image loaderImage;

	protected override void Show(OnUIFinishLoading onFinishShowing)
	{
		// Alpha follows anim squared times 1.2, e.g. 0.5 gives 0.3, and is set to exactly 1 at the
		// end, before onFinishShowing runs.
		Timer.Add(  showTime,
                    (float anim) => { if (loaderImage != null) loaderImage.color = new Color(0f, 0f, 0f, anim * anim * 1.2f); },
                    () => { if (loaderImage != null) loaderImage.color = new Color(0f, 0f, 0f, 1f); if (onFinishShowing != null) onFinishShowing(); }
                 );
	}

	protected override void Hide(OnUIFinishLoading onFinishHiding)
	{
		Timer.Add(  showTime,
                    (float anim) => { if (loaderImage != null) loaderImage.color = new Color(0f, 0f, 0f, (1f - anim) * (1f - anim)); },
                    () => { if (loaderImage != null) loaderImage.color = new Color(0f, 0f, 0f, 0f); if (onFinishHiding != null) onFinishHiding(); }
                 );
	}
}
