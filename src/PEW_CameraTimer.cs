/*
 * Measures per-frame render time with two shared PEW_PerfTimer stopwatches. Both restart just
 * before rendering through Application.onBeforeRender, and a coroutine stops them at the end of
 * the frame. The OnEnable/OnDisable pair keeps the handler subscribed only while the component is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using PC;

[DefaultExecutionOrder(-5000)]
public class PEW_CameraTimer: MonoBehaviour
{
	private void Awake()
	{
		// Start the coroutine that will calculate the total render time for all cameras
		StartCoroutine(TimerCoroutine());
	}

	private void OnEnable()
	{
		Application.onBeforeRender += Application_onBeforeRender;
	}

	private void OnDisable()
	{
		Application.onBeforeRender -= Application_onBeforeRender;
	}

	private void Application_onBeforeRender()
	{
		if (PEW_PerfTimer.timer.IsRunning)
		{
			PEW_PerfTimer.timer.Stop();
		}
		PEW_PerfTimer.timer.Reset();
		PEW_PerfTimer.timer.Start();

		if (PEW_PerfTimer.rendTimer.IsRunning)
		{
			PEW_PerfTimer.rendTimer.Stop();
		}
		PEW_PerfTimer.rendTimer.Reset();
		PEW_PerfTimer.rendTimer.Start();
	}


	public IEnumerator TimerCoroutine()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();

			PEW_PerfTimer.timer.Stop();
			PEW_PerfTimer.FoldTimeInto(ref PEW_PerfTimer.renderTime);

			PEW_PerfTimer.rendTimer.Stop();
			// Ticks over Stopwatch.Frequency give seconds, and times 1000 gives ms; for example,
			// 50,000 ticks at 10,000,000 per second is 5 ms.
			PEW_PerfTimer.renderTime_2 = (float)(1000.0f * PEW_PerfTimer.rendTimer.ElapsedTicks / (double)Stopwatch.Frequency);

			yield return null;
		}
	}
}
