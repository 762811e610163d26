/*
 * Shows a text summary of the PEW_PerfTimer timings, refreshed about once a second. Each
 * LateUpdate copies the current smoothed timings into parallel buffers that hold up to 200 frames.
 * Once more than a second of unscaled time has built up, each buffer's filled part is averaged and
 * the counters reset. One line per timing is then written to _UpdateText as "average ms | latest
 * ms". Execution order 6000 makes this run after PEW_TimerEnd (order 5000), so it reads values
 * that were already folded this frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

[DefaultExecutionOrder( 6000 )]
public class PEW_UpdateTimingHUD : MonoBehaviour
{
	protected	const	bool		cOneSecondUpdate = true;
	
	public	Text	_UpdateText;
		
	protected	float[]	_UpdateTimes;
	protected	float	_curUpdateTime;
	
	protected	float[]	_fixedUpdateTimes;
	protected	float	_curFixedUpdateTime;

	protected	float[]	_physicsUpdateTimes;
	protected	float	_curPhysicsFixedUpdateTime;

	protected	float[]	_lateUpdateTimes;
	protected	float	_curLateUpdateTime;

	protected	float[]	_animatorTimes;
	protected	float	_curAnimatorTime;

	protected	float[]	_rendUpdateTimes;
	protected	float	_curRendTime;

	protected	const	int			cMaxFrames = 200;
	
	protected	int			_CountedFrames = 0;
	protected	float		_CountedTime = 0.0f;
	protected	const	float	cUpdateFrequency = 1.0f;

	void	Awake()
	{
		_UpdateTimes = new float[ cMaxFrames ];
		_fixedUpdateTimes = new float[ cMaxFrames ];
		_physicsUpdateTimes = new float[ cMaxFrames ];
		_lateUpdateTimes = new float[ cMaxFrames ];
		_animatorTimes = new float[ cMaxFrames ];
		_rendUpdateTimes = new float[ cMaxFrames ];
	}
	
	void	LateUpdate()
	{
		// Frames beyond 200 in one interval are not stored; at 300 fps only the first 200 samples
		// count toward the average.
		if( _CountedFrames < cMaxFrames )
		{
			_UpdateTimes[ _CountedFrames ] = PEW_PerfTimer.updateTime;
			_fixedUpdateTimes[ _CountedFrames ] = PEW_PerfTimer.fixedUpdateTime;
			_physicsUpdateTimes[ _CountedFrames ] = PEW_PerfTimer.physicsTime;
			_lateUpdateTimes[ _CountedFrames ] = PEW_PerfTimer.lateUpdateTime;
			_animatorTimes[ _CountedFrames ] = PEW_PerfTimer.animatorTime;
			_rendUpdateTimes[ _CountedFrames ] = PEW_PerfTimer.renderTime;

			_CountedFrames ++;
		}
		
		_CountedTime += Time.unscaledDeltaTime;
		
		// The comparison is strict, and the reset sets the time to zero, dropping any overshoot,
		// so each interval runs a little over one second.
		if( _CountedTime > cUpdateFrequency )
		{
			// At least one frame is always stored before this point, because a store happens
			// before the time check on every frame.
			_curUpdateTime = K.Math.Average( _UpdateTimes, 0, _CountedFrames );
			_curFixedUpdateTime = K.Math.Average( _fixedUpdateTimes, 0, _CountedFrames );
			_curPhysicsFixedUpdateTime = K.Math.Average( _physicsUpdateTimes, 0, _CountedFrames );
			_curLateUpdateTime = K.Math.Average( _lateUpdateTimes, 0, _CountedFrames );
			_curAnimatorTime = K.Math.Average( _animatorTimes, 0, _CountedFrames );
			_curRendTime = K.Math.Average( _rendUpdateTimes, 0, _CountedFrames );
		
			_CountedTime = 0.0f;
			_CountedFrames = 0;
			
			_strBuilder.Clear();
			
			Append( "Update: ", _curUpdateTime, PEW_PerfTimer.updateTime );
			Append( "FixedUpdate: ", _curFixedUpdateTime, PEW_PerfTimer.fixedUpdateTime );
			Append( "Physics: ", _curPhysicsFixedUpdateTime, PEW_PerfTimer.physicsTime );
			Append( "LateUpdate: ", _curLateUpdateTime, PEW_PerfTimer.lateUpdateTime );
			Append( "Animators: ", _curAnimatorTime, PEW_PerfTimer.animatorTime );

			Append( "Rendering: ", _curRendTime, PEW_PerfTimer.renderTime );
			// Rendering2 is not buffered, so both columns show the same latest value.
			Append( "Rendering2: ", PEW_PerfTimer.renderTime_2, PEW_PerfTimer.renderTime_2 );
			
			_UpdateText.text = _strBuilder.ToString();
		}
	}
	
	
	protected	StringBuilder	_strBuilder = new StringBuilder();
	
	protected	void	Append( string inTitle, float inVal1, float inVal2 )
	{
		_strBuilder.Append( inTitle );
		_strBuilder.Append( " " );
		// "f2" gives two decimals, for example 12.3456 becomes "12.35". A width of 3 is shorter
		// than any such output, so no padding is added.
		_strBuilder.AppendFormat( "{0, 3:f2}", inVal1 );
		_strBuilder.Append( "ms | " );
		_strBuilder.AppendFormat( "{0, 3:f2}", inVal2 );
		_strBuilder.Append( "ms\n" );
	}
	
	private	string	GarbageFreeString( StringBuilder sb )
	{
	    var fieldInfo = typeof( StringBuilder ).GetField( "_str", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
	    return fieldInfo.GetValue( sb ) as string;
	}
}
