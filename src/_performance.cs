using System.Diagnostics;
using UnityEngine;


//	This is a quick hack that ends the timer ~late in the default execution order.
//	We can not merely set the DefaultExecutionOrder attribute, since we want to only wrap core scripts,
//	and not third party ones.
[DefaultExecutionOrder( 5000 )]
public class PEW_TimerEnd : MonoBehaviour
{
	// Update is called once per frame
	void	Update()
	{
		PEW_PerfTimer.timer.Stop();

		// Exponential moving average of the time since the timer was last restarted, in
		// milliseconds.
		PEW_PerfTimer.FoldTimeInto( ref PEW_PerfTimer.updateTime );

		// This frame's summed fixed steps and the physics after them.
		PEW_PerfTimer.FoldTimeInto( ref PEW_PerfTimer.fixedUpdateTime, PEW_PerfTimer.currentFixedUpdateTime );
		PEW_PerfTimer.currentFixedUpdateTime = 0.0f;
		PEW_PerfTimer.physicsTimer.Stop();
		PEW_PerfTimer.FoldTimeInto( ref PEW_PerfTimer.physicsTime, PEW_PerfTimer.physicsTimer );
		PEW_PerfTimer.physicsTimer.Reset();

		PEW_PerfTimer.timer.Reset();
		// Restarting here means the next reading covers everything from this late Update until the
		// next stop.
		PEW_PerfTimer.timer.Start();
	}

	private	void	FixedUpdate()
	{
		PEW_PerfTimer.timer.Stop();
		// Fixed steps can run several times per frame, so their times add up here instead of being
		// averaged.
		PEW_PerfTimer.currentFixedUpdateTime += (float)( (double)( 1000.0f * PEW_PerfTimer.timer.ElapsedTicks ) / (double)Stopwatch.Frequency );
		
		PEW_PerfTimer.physicsTimer.Reset();		
		PEW_PerfTimer.physicsTimer.Start();
	}

	private	void	LateUpdate()
	{
		PEW_PerfTimer.timer.Stop();

		PEW_PerfTimer.FoldTimeInto( ref PEW_PerfTimer.lateUpdateTime );
	}
}

public static class PEW_PerfTimer
{
	public static	float	updateTime = 0.0f;
	public static	float	fixedUpdateTime = 0.0f;
	public static	float	lateUpdateTime = 0.0f;
	public static	float	animatorTime = 0.0f;
	public static	float	renderTime = 0.0f;
	public static	float	renderTime_2 = 0.0f;

	public static	float	physicsTime = 0.0f;
	
	//========

	public static	float	currentFixedUpdateTime = 0.0f;

	public static Stopwatch	timer = new Stopwatch();
	public static Stopwatch physicsTimer = new Stopwatch();
	public static Stopwatch rendTimer = new Stopwatch();
	
	
    /// <summary>
    /// Each fold keeps 96.7% of the old average, so a single sample's weight falls to about 13%
    /// after 60 folds.
    /// </summary>
    const   float           cKeepValueRatio = 0.967f;   // 0.967f ~~ 60 samples. (1 - 0.033)^60 ~~ 0.13
    const   float           cNewValueRatio  = 0.033f;   // 0.033f ~~ 60 samples.

	/// <summary>
	/// Ticks are converted to milliseconds through Stopwatch.Frequency, e.g. 30000 ticks at 10 MHz
	/// gives 3.0 ms.
	/// </summary>
	public static void FoldTimeInto( ref float value )
    {
        value = ( value * cKeepValueRatio ) + ( cNewValueRatio * (float)( (double)( 1000.0f * timer.ElapsedTicks ) / (double)Stopwatch.Frequency ) );
    }
    
    public static void FoldTimeInto( ref float value, Stopwatch t )
    {
        value = ( value * cKeepValueRatio ) + ( cNewValueRatio * (float)( (double)( 1000.0f * t.ElapsedTicks ) / (double)Stopwatch.Frequency ) );
    }   
    
    /// <summary>
    /// Same smoothing for a value already measured in milliseconds.
    /// </summary>
    public static void FoldTimeInto( ref float value, float add )
    {
        value =  ( value * cKeepValueRatio ) + ( cNewValueRatio * add );
    }
}
