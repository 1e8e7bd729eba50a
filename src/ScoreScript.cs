/*
 * Keeps the running score. AddPoints adds to the current wave total, scaled by the upgrade bonus,
 * the wave and background multipliers and the combo. CommitScore then raises the combo from the
 * wave's LevelScore results, moves the wave total into Total and resets the wave total. LoseCombo
 * lowers the combo, but never below 1. Each change raises its event; the EventEx.Raise calls and
 * the null checks both skip events with no subscribers.
 */
using System;
using UnityEngine;
using Fenrirex;
using Fenrirex.Steredenn;

public class ScoreScript : MonoBehaviour
{
    // called when the event change (such as wave or background event)
    public event Action<float,string> OnEventChanged;

	// called at the end of the level
	public event Action<ScoreScript> OnScoreChanged;

	// called when the current score is modified
	public event Action<long,long> OnWaveScoreChanged;

	// called when the combo was raised
	public event Action OnDestroyAchieved;

	public event Action OnDodgeAchieved;

	public event Action OnBossAchieved;

	public event Action OnHealthAchieved;

	public event Action<ScoreScript> OnComboChanged;

	public event Action<ScoreWaveType> OnWaveTypeChanged;

	/// <summary>
	/// The setter methods keep this at 1 or more.
	/// </summary>
	public float WaveBonus    { get; private set; }
	public string WaveBonusType { get; private set; }

	public float BackgroundBonus    { get; private set; }
	public string BackgroundBonusType    { get; private set; }

	public int PreviousCombo { get; private set; }
	public int Combo        { get; private set; }

	public long TotalWave        { get; private set; }
	public long PreviousTotalWave        { get; private set; }

	public long Total       { get; private set; }
	public long PreviousTotal      { get; private set; }

	public ScoreWaveType WaveType { get; private set; }

	// bonus multiplier added with upgrades
	public float UpgradeScoreBonus { get; set; }

	void Awake()
	{
		this.PreviousTotal = 0;
		this.Total 		  = 0;
		this.TotalWave	  = 0;
		this.WaveBonus    = 1f;
		this.BackgroundBonus = 1f;
		this.Combo 		  = 1;
		this.UpgradeScoreBonus = 0f;
		this.WaveType     = ScoreWaveType.KillAll;
	}

	public void SetEventMultiplier( float multiplier, string name )
	{
		WaveBonusType  = name;
		// Clamped so that a multiplier below 1 can never reduce points.
		WaveBonus = Mathf.Max(1f,multiplier);

		if( this.OnEventChanged != null )
			this.OnEventChanged(BuildMultiplier(), BuildMultiplierString());
	}

	public void SetBackgroundMultiplier( float multiplier, string name )
	{
		BackgroundBonusType  = name;
		BackgroundBonus = Mathf.Max(1f,multiplier);

		if( this.OnEventChanged != null )
			this.OnEventChanged(BuildMultiplier(), BuildMultiplierString());
	}

	private float BuildMultiplier()
	{
		// The bonuses are added, not multiplied: wave 2 and background 1.5 give 1 + 1 + 0.5 = 2.5.
		return 1f + Mathf.Max(0,WaveBonus-1f) + Mathf.Max(0, BackgroundBonus-1f);
	}

	string BuildMultiplierString()
	{
		// Both names give "Wave + Background", one name gives just that name, and none gives an
		// empty string.
		string val = string.Empty;

		if(!string.IsNullOrEmpty(WaveBonusType))
		{
			val = WaveBonusType;

			if(!string.IsNullOrEmpty(BackgroundBonusType))
				val += " + ";
		}
		val += BackgroundBonusType;
		return val;
	}

	public void SetWaveType( ScoreWaveType w )
	{
		this.WaveType = w;
		if( this.OnWaveTypeChanged != null )
			this.OnWaveTypeChanged( this.WaveType );
	}

	public void AddPoints(long points)
	{
        PreviousTotalWave = TotalWave; 
		// Example: 100 points with a 0.2 upgrade bonus give 120. With wave bonus 2, background 1
		// and combo 3, the wave total grows by 720. The casts drop fractions.
		long newScore = (long)(points + points * UpgradeScoreBonus) ; 
        TotalWave +=(long)( newScore * WaveBonus * BackgroundBonus * Combo );

        
        if (OnWaveScoreChanged != null)
			OnWaveScoreChanged(this.TotalWave, this.PreviousTotalWave);
	}

	public void LoseCombo(int amount)
	{
		PreviousCombo = Combo;
		// The upgrade halves the loss, rounded up: a loss of 3 takes 2.
		if(UpgradesListScript.HasUpgrade(UpgradeType.ScoreComboLossBonus))
			amount = Mathf.CeilToInt(amount / 2f);
		Combo -= amount;
		// Floored at 1, so combo 4 losing 5 ends at 1.
		Combo = Mathf.Max(1, Combo);
        EventEx.Raise(this.OnComboChanged, this);
	}

    public void CommitScore( LevelScore score )
    {
        
        this.PreviousTotal = Total;
		this.PreviousCombo = Combo;

		// Cosmetic and random-event waves give no combo bonus, but their points are still
		// committed below.
		bool isCosmeticWave = score.waveType == Fenrirex.Steredenn.WaveType.Cosmetic ||
					score.waveType == Fenrirex.Steredenn.WaveType.RandomEvent;

		if(!isCosmeticWave)
		{
			// WaveType here is the ScoreWaveType set through SetWaveType, not the LevelScore's
			// waveType.
			if(WaveType == ScoreWaveType.Boss)
	        {
	        	// if boss killed => bonus
	            ++Combo;
				EventEx.Raise(this.OnBossAchieved);
	        }
			else if(WaveType == ScoreWaveType.Labyrinth)
			{
				bool noDamages = score.damages == 0;

				// With the upgrade, a labyrinth with exactly one hit still earns the dodge bonus.
				// The separate no-damage bonus below still needs damages to be 0.
				if(score.hits == 1 && UpgradesListScript.HasUpgrade(UpgradeType.AllowOneMiss))
					noDamages = true;
				
				// if dodge labyrinth without damages => bonus
				if(noDamages)
				{
					++Combo;
					EventEx.Raise(this.OnDodgeAchieved);
				}
			}
			else
			{
				// if kill all without missing => bonus
				if(score.enemiesMissed == 0)
				{
					++Combo;
					EventEx.Raise(this.OnDestroyAchieved);
				}
			}

			// if no damages => bonus
			if(score.damages == 0)
			{
				// Stacks with the branch bonuses: a kill-all wave with no misses and no damage
				// gives +2, and +3 with the ScoreComboBonus upgrade.
				++Combo;
				EventEx.Raise(this.OnHealthAchieved);
			}

			if(UpgradesListScript.HasUpgrade(UpgradeType.ScoreComboBonus))
	        {
	            ++Combo;
	        }
        }

        // update score
        Total += TotalWave;
        // Reset so the next wave's AddPoints starts from zero.
        TotalWave = 0;

		EventEx.Raise(this.OnScoreChanged, this);
    }
}
