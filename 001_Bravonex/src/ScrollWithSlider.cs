/*
 * Keeps a ScrollRect and optional sliders in step both ways: scrolling moves the sliders and
 * dragging a slider scrolls. Values pass unscaled, so sliders need a 0 to 1 range to reach both
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollWithSlider : MonoBehaviour {
	[SerializeField]
	private Slider verticalSlider;

    [SerializeField]
    private Slider horizontalSlider;

	private ScrollRect scrollRect;

	void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();

		scrollRect.onValueChanged.AddListener((v) => 
		{
            if(horizontalSlider != null)
                horizontalSlider.value = v.x;
            if(verticalSlider != null)
                verticalSlider.value = v.y;
		});

        if(horizontalSlider != null)
        {
    		horizontalSlider.onValueChanged.AddListener((f) => {
    			scrollRect.horizontalNormalizedPosition = f;	
    		});
        }

        if(verticalSlider != null)
        {
            verticalSlider.onValueChanged.AddListener((f) => {
                scrollRect.verticalNormalizedPosition = f;
            });
        }
	}
}
