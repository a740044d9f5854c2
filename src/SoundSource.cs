/*
 * Represents one loudspeaker box as an analysis result. It keeps the box's pose, splay angle, box
 * type and gain in step with a shared job configuration and, for some source kinds, a speaker
 * layout. Each property setter uses the source kind to accept the change, copy it into the layout,
 * or reject it. RaisePropertyChanged then broadcasts the property name to change subscribers and
 * runs the matching state action. A cached centre position is recomputed by UpdatePosition after
 * pose or box-type edits, and the BoxComponent is rebuilt or replaced when the configuration or
 * box type changes. Cloning runs through CreateValue and InitializeValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BrivaTia
{
/// <summary>
/// A spatial Sound Source of type Sequenza. Can be located in a SpatialSoundScene and  is available for Reproduction.
/// </summary>
public class SoundSource : LockableResource, IDescribable, IAnalysisResult
{
	#region [Sound Source Class] Description/Remarks/Documentation

	#endregion--- Description/Remarks/Documentation ---


	#region [Sound Source Class] Constructors / Destructors

	/// <summary>
	/// Bare instance used by CreateValue for cloning and as the first step of the public
	/// constructor; it starts with an empty box-type map, an empty splay list, no splay angle and
	/// zero gain and deviation.
	/// </summary>
	private SoundSource()
	{
		component = null;

		position = new PositionVector();
		orientation = new AngleVector();
		splayAngle = null;
		possibleSplayAngles = new Tuple<string, double>[0];

		this.availableBoxTypes = new Dictionary<string, IBand>();

		this.gain = 0.0;

		this.deviation = 0.0;

		// Maps each notified property name to a state notification: position gives Idle,
		// orientation Running, splay angle Paused and box type Done. RaisePropertyChanged looks
		// these up after broadcasting, so every name it raises is passed to GetAction.
		this.parameterActions = new ActionMap( null )
		{
			#region ParameterDescription and -Changed Action
			{
				"PositionInSoundsystemCoordinates",
				() =>
				{
					ChangeNotifier.UseAction<Phase2>( this.stateChanged, Phase2.Idle );
				}
			},
			{
				"OrientationInSoundsystemCoordinates",
				() =>
				{
					ChangeNotifier.UseAction<Phase2>( this.stateChanged, Phase2.Running );
				}
			},
			{
				"SplayAngleRad",
				() =>
				{
					ChangeNotifier.UseAction<Phase2>( this.stateChanged, Phase2.Paused );
				}
			},
			{
				"BoxTypeDefinition",
				() =>
				{
					ChangeNotifier.UseAction<Phase2>( this.stateChanged, Phase2.Done );
				}
			},
			#endregion ParameterDescription and -Changed Action
		};

	}
	/// <summary>
	/// A box of a line array, the only kind a Document builds. The box type is the one the
	/// configuration names, and the splay is the allowed entry equal to the configured frequency,
	/// so the configuration must already be snapped onto one of the splay angles. The pose
	/// starts at the origin until the document places the box.
	/// </summary>
	internal SoundSource( SpeakerItem item, JobConfig config, int boxIndex, IDictionary<String, IBand> boxTypes, IEnumerable<Tuple<String,double>> splayAngles, bool isMirrored )
		: this()
	{
		// Because the layout is passed as null, the only Peak combination that passes is one with
		// a non-null splay list; a null list throws here.
		if( IsInvalidConfiguration( Level2.Peak, null, splayAngles ) )
		{
			throw new ArgumentException( "A box of a line array needs a list of splay angles." );
		}
		this.sourceKind = Level2.Peak;
		this.speakerItem = item;
		this.speakerConfig = config;
		this.count = boxIndex;
		this.mirrored = isMirrored;
		this.availableBoxTypes = new Dictionary<String, IBand>( boxTypes );
		// The configuration's name must be a key of the copied map, or the dictionary indexer
		// throws KeyNotFoundException before any pose is set.
		this.boxType = this.availableBoxTypes[config.GetName()];
		this.possibleSplayAngles = splayAngles.ToArray();
		this.gain = config.Offset;

		// This must come after speakerConfig and possibleSplayAngles are assigned, because it
		// searches that list for the configuration's Frequency and throws if no entry is equal to
		// it.
		this.ResetPoseFromSplayAngle();

		// The component needs the box type chosen above; subscribing makes its configuration
		// changes surface as an "InputConfig" notification on this source.
		this.component = new BoxComponent( this.speakerConfig, this.boxType, this.speakerItem );
		this.component.SetChanged += new ChangeHandler( this.OnInputConfigChanged );
		// Fills centerPosition from the box type's centre and the zero pose, so Minimum is valid
		// as soon as construction finishes.
		this.UpdatePosition();
	}
	#endregion--- Constructors ---

	#region [Sound Source Class] Fields

	/// <summary>
	/// Built once by the private constructor; each instance, clones included, has its own map bound
	/// to its own stateChanged delegate.
	/// </summary>
	private readonly ActionMap				parameterActions;
	private readonly SpeakerItem			speakerItem;
	/// <summary>
	/// When true, splay-angle contributions in the Levels setter enter with a negative sign.
	/// </summary>
	private bool					mirrored;
	/// <summary>
	/// Box types this source may switch to, keyed by name; Bands refuses any type whose name is not
	/// a key here.
	/// </summary>
	private Dictionary<String, IBand>	availableBoxTypes;
	private IBand						boxType;

	#endregion--- Fields ---

	#region [Sound Source Class] IBasicSoundSource Extensions


	/// <summary>
	/// Each of these only wraps the new value with this source in an input object and returns it;
	/// nothing on the source changes here.
	/// </summary>
	public IMergeable AddPeak( PositionVector newPosition )
	{			
		return new PositionInput( newPosition, this );			
	}
	public IMergeable AddLevel( AngleVector newOrientation )
	{			
		return new OrientationInput( newOrientation, this );			
	}
	public IMergeable AddSummary( Tuple<String,double> newSplayAngle )
	{			
		return new SplayInput( newSplayAngle, this );			
	}
	public IMergeable AddBand( IBand newBoxType )
	{			
		return new BoxTypeInput( newBoxType, this );			
	}
	public IMergeable AddAverage( double newGain )
	{			
		return new GainInput( newGain, this );			
	}
	public IMergeable AddDeviation( double newDeviation )
	{			
		return new RangeInput( newDeviation, this );			
	}


	#endregion--- IBasicSoundSource Extensions ---

	#region [Sound Source Class] Properties

	/// <summary>
	/// Returns a copy of the cached centre, which is only as current as the last UpdatePosition
	/// call.
	/// </summary>
	public PositionVector Minimum
	{
		get
		{
			return this.centerPosition.Clone();
		}
	}
	/// <summary>
	/// Computed afresh on each read from the box type's Start point and the current pose, unlike
	/// Minimum, which is cached.
	/// </summary>
	internal PositionVector ComputedPosition
	{
		get
		{
			return BoxCalculator.Einziel( this.boxType.Start, position, orientation );
		}
	}
	public int Count
	{
		get
		{
			return count;
		}
		internal set
		{
			count = value;
		}
	}
	/// <summary>
	/// Returns a new vector so callers cannot alter the stored position through the result.
	/// </summary>
	public PositionVector Peak
	{
		get
		{
			return new PositionVector( position[0], position[1], position[2] );
		}
		internal set
		{
			// Low and Peak kinds reject the change. Mid and High update the position and the
			// cached centre only when a component differs.
			switch( sourceKind )
			{
				case Level2.Low:
					throw new Exception( "Changing Box Position for SoundSources of type S4.SoundSources.GLL.Loudspeaker not allowed." );

				case Level2.Mid:
					if( position[0] != value[0] || position[1] != value[1] || position[2] != value[2] )
					{
						position = new PositionVector( value[0], value[1], value[2] );
						this.UpdatePosition();
					}
					break;

				case Level2.High:
					if( position[0] != value[0] || position[1] != value[1] || position[2] != value[2] )
					{
						position = new PositionVector( value[0], value[1], value[2] );						
						this.UpdatePosition();
					}
					// For High, the layout geometry is written even when the position is
					// unchanged.
					this.sourceLayout.Geometry.Position = new PositionVector( value[0], value[1], value[2] );
					break;

				case Level2.Peak:
					throw new Exception( "Changing Box Position for SoundSources of type S4.SoundSources.GLL.Linearray not allowed." );

			}
			// Raised for every kind that does not throw, even when nothing changed.
			this.RaisePropertyChanged( "PositionInSoundsystemCoordinates" );
		}
	}
	public AngleVector Levels
	{
		get
		{
			return new AngleVector( orientation[0], orientation[1], orientation[2] );
		}
		internal set
		{
			switch( sourceKind )
			{
				case Level2.Low:
					throw new Exception( "Changing Box Orientation for SoundSources of type S4.SoundSources.Loudspeaker not allowed." );

				case Level2.Mid:
					if( orientation[0] != value[0] || orientation[1] != value[1] || orientation[2] != value[2] )
					{
						orientation = new AngleVector( value[0], value[1], value[2] );
						this.UpdatePosition();
					}
					break;

				case Level2.High:
					if( orientation[0] != value[0] || orientation[1] != value[1] || orientation[2] != value[2] )
					{
						orientation = value;
						this.UpdatePosition();
						this.sourceLayout.Geometry.Direction = new AngleVector( value[0], value[1], value[2] );
					}
					break;

				case Level2.Peak:

					// For Peak, only the tilt component value[1] matters, and the result is a new
					// splay choice rather than a stored orientation. For example, with
					// orientation[1] = 0.10, a current splay of 0.02, entries {0, 0.02, 0.05}, not
					// mirrored, and a target of 0.13, the candidates are 0.08, 0.10 and 0.13, so
					// index 2 is chosen.
					double target = value[1];
					double bestDistance = double.MaxValue;
					int bestIndex = 0;
					int index = 0;

					while( index < possibleSplayAngles.Count() )
					{
						double candidate = orientation[1] - splayAngle.Item2 * ( this.mirrored ? -1 : 1 ) + possibleSplayAngles[index].Item2 * ( this.mirrored ? -1 : 1 );

						// Taking Math.Min with bestDistance means a candidate wins only when it is
						// strictly closer. On a tie, the earlier index stays, and with an empty
						// list index 0 is used.
						double distance = Math.Min( bestDistance, Math.Abs( candidate - target ) );
						if( distance < bestDistance )
						{
							bestDistance = distance;
							bestIndex = index;
						}
						index++;
					}

					this.Summary = possibleSplayAngles[bestIndex];

					break;
			}
			this.RaisePropertyChanged( "OrientationInSoundsystemCoordinates" );
		}
	}
	/// <summary>
	/// The getter returns a copy of the current splay pair; any kind other than Peak throws.
	/// </summary>
	public Tuple<String,double> Summary
	{
		get
		{
			if( sourceKind == Level2.Peak )
			{
				return new Tuple<string, double>( splayAngle.Item1, splayAngle.Item2 );
			}
			throw new Exception( "Property SplayAngle is only available for SoundSources of type S4.SoundSources.GLL.Linearray." );
		}
		internal set
		{
			if( sourceKind == Level2.Peak )
			{
				// The splay value is also written into the configuration's Frequency.
				// ResetPoseFromSplayAngle and ApplyConfiguration later match splay entries against
				// that Frequency.
				if( splayAngle.Item1 != value.Item1 || splayAngle.Item2 != value.Item2 )
				{
					splayAngle = new Tuple<String,double>( value.Item1, value.Item2 );
					this.speakerConfig.Frequency = value.Item2;
				}
				// Raised even when the pair is unchanged.
				this.RaisePropertyChanged( "SplayAngleRad" );
			}
			else
			{
				throw new Exception( "Property SplayAngle is only available for SoundSources of type S4.SoundSources.GLL.Linearray." );
			}
		}
	}
	/// <summary>
	/// The getter returns the stored array itself, not a copy.
	/// </summary>
	public IEnumerable<Tuple<String,double>> Series
	{
		get
		{
			if( sourceKind == Level2.Peak )
			{
				return possibleSplayAngles;
			}
			throw new Exception( "Property PossibleSplayAngles is only available for SOundSOurces of type S4.SOundSources.GLL.Linearray." );
		}
		internal set
		{
			if( sourceKind == Level2.Peak )
			{
				Tuple<String,double>[] angles = value.ToArray();

				// Lists are treated as equal only if they have the same length and every pair
				// matches in name and value at the same position; a reordered list counts as a
				// change.
				if( this.possibleSplayAngles.Count() != angles.Count()
					|| !Enumerable.Range( 0, Math.Min( this.possibleSplayAngles.Count(), value.Count() ) ).All( i => { return ( this.possibleSplayAngles[i].Item1 == angles[i].Item1 && this.possibleSplayAngles[i].Item2 == angles[i].Item2 ); } ) )
				{
					possibleSplayAngles = angles;

					this.RaisePropertyChanged( "PossibleSplayAnglesRad" );

					// Picks the new entry closest to the current splay value. For example, a
					// current splay of 0.03 and entries {0.0, 0.02, 0.05} give distances 0.03,
					// 0.01 and 0.02, so 0.02 is selected through Summary, which also updates
					// Frequency.
					double bestDistance = double.MaxValue;
					int bestIndex = 0;
					int index = 0;

					while( index < possibleSplayAngles.Count() )
					{
						double distance = Math.Abs( possibleSplayAngles[index].Item2 - splayAngle.Item2 );
						if( distance < bestDistance )
						{
							bestDistance = distance;
							bestIndex = index;
						}
						index++;
					}

					this.Summary = possibleSplayAngles[bestIndex];
				}
			}
			else
			{
				throw new Exception( "Property PossibleSplayAngles is only available for SOundSOurces of type S4.SOundSources.GLL.Linearray." );
			}
		}
	}
	/// <summary>
	/// The getter hands out a copy, so edits to the result do not reach this source.
	/// </summary>
	public Dictionary<String, IBand> BandMap
	{
		get
		{
			return new Dictionary<String, IBand>( this.availableBoxTypes );
		}
		internal set
		{
			// Only the key sets are compared. A map with the same names but different IBand values
			// is ignored entirely.
			if( this.availableBoxTypes.Keys.Count != value.Keys.Count
				|| Enumerable.Count( this.availableBoxTypes.Keys.Intersect( value.Keys ) ) != value.Keys.Count )
			{
				this.availableBoxTypes = new Dictionary<String, IBand>( value );

				// If the current type's name is gone, the first value in the new map is selected
				// through Bands, which also rebuilds the component.
				if( !this.availableBoxTypes.ContainsKey( this.boxType.Name ) )
				{
					this.Bands = this.availableBoxTypes.Values.ElementAt( 0 );
				}

				this.RaisePropertyChanged( "AvailableBoxTypeDefinitions" );
			}
		}
	}
	/// <summary>
	/// Switching type reinitializes the configuration with the new name and Order, and takes the
	/// label from the first tag key. It then replaces the component, raising RecordsRemoved with
	/// the old one before RecordsAdded with the new one.
	/// </summary>
	public IBand Bands
	{
		get
		{
			return this.boxType;
		}
		internal set
		{
			if( value != this.boxType )
			{
				if( this.availableBoxTypes.ContainsKey( value.Name ) )
				{
					this.boxType = value;

					this.speakerConfig.Reinitialize( value.Name, value.Order );

					this.speakerConfig.Label = this.boxType.Tags.Keys.ElementAt( 0 );

					if( sourceKind == Level2.High )
					{
						// Only High sources have their layout notes kept in step with the box
						// type's name.
						this.sourceLayout.Notes = boxType.Name;
					}

					EventBroadcaster.OnChange( this.detachingHandlers, this, new List<BoxComponent>() { this.component } );
					this.component = new BoxComponent( this.speakerConfig, this.boxType, this.speakerItem );
					EventBroadcaster.OnChange( this.attachingHandlers, this, new List<BoxComponent>() { this.component } );
				}
				else
				{
					throw new Exception( "Atempting to set BoxTypeDefinition to a value that is not available for this Box" );
				}
				// The new component gets its change subscription at this point.
				this.component.SetChanged += new ChangeHandler( this.OnInputConfigChanged );

				this.RaisePropertyChanged( "BoxTypeDefinition" );
			}
		}
	}
	/// <summary>
	/// Keeps the configuration's Offset equal to the gain and raises "Gain" only on an actual
	/// change.
	/// </summary>
	public double Average
	{
		get
		{
			return this.gain;
		}
		internal set
		{
			if( this.gain != value )
			{
				this.gain = value;
				this.speakerConfig.Offset = this.gain;

				this.RaisePropertyChanged( "Gain" );
			}
		}
	}
	public double Deviation
	{
		get
		{
			return this.deviation;
		}
		internal set
		{
		}
	}
	public IProfile Spectrum
	{
		get
		{
			return this.component;
		}
	}
	/// <summary>
	/// Each event's add and remove take handlerLock, so subscriptions from several threads are
	/// serialized.
	/// </summary>
	public event Action<Phase2> StateChanged
	{
		add
		{
			lock( this.handlerLock )
			{
				this.stateChanged += value;
			}
		}
		remove
		{
			lock( this.handlerLock )
			{
				this.stateChanged -= value;
			}
		}
	}
	public event ChildrenHandler RecordsAdded
	{
		add
		{
			lock( this.handlerLock )
			{
				this.attachingHandlers += value;
			}
		}
		remove
		{
			lock( this.handlerLock )
			{
				this.attachingHandlers -= value;
			}
		}
	}
	public event ChildrenHandler RecordsRemoved
	{
		add
		{
			lock( this.handlerLock )
			{
				this.detachingHandlers += value;
			}
		}
		remove
		{
			lock( this.handlerLock )
			{
				this.detachingHandlers -= value;
			}
		}
	}
	public event ChangeHandler SetChanged
	{
		add
		{
			lock( this.handlerLock )
			{
				this.changeHandlers += value;
			}
		}
		remove
		{
			lock( this.handlerLock )
			{
				this.changeHandlers -= value;
			}
		}
	}


	#endregion--- Properties ---

	#region [Sound Source Class] Methods

	/// <summary>
	/// The single child is the current component, so the result changes after Bands replaces it.
	/// </summary>
	public IEnumerable<IDescribable> GetChildren()
	{
		return new List<IDescribable>()
		{
			this.component
		};
	}
	/// <summary>
	/// Reports IAnalysisResult as the only type this source describes itself as.
	/// </summary>
	public IEnumerable<Type> GetTypes()
	{
		return new List<Type>()
		{
			typeof(IAnalysisResult)
		};
	}

	/// <summary>
	/// Returns the pose to the origin and clears the splay selection, leaving box type and gain
	/// alone.
	/// </summary>
	private void ResetPose()
	{
		this.position = new PositionVector( 0.0, 0.0, 0.0 );
		this.orientation = new AngleVector( 0.0, 0.0, 0.0 );

		this.splayAngle = null;
	}
	private void ResetPoseFromSplayAngle()
	{
		this.position = new PositionVector( 0.0, 0.0, 0.0 );
		this.orientation = new AngleVector( 0.0, 0.0, 0.0 );

		bool found = false;
		// The loop does not stop at a match, so if several entries share the Frequency value, the
		// last one is kept.
		for( int index = 0; index < this.possibleSplayAngles.Count(); index++ )
		{
			if( this.possibleSplayAngles[index].Item2 == this.speakerConfig.Frequency )
			{
				this.splayAngle = new Tuple<String, double>( this.possibleSplayAngles[index].Item1, this.possibleSplayAngles[index].Item2 );
				found = true;
			}
		}

		if( !found )
		{
			throw new Exception();
		}
	}
	/// <summary>
	/// Copies the pose out of sourceLayout, which must already be set, and clears the splay
	/// selection.
	/// </summary>
	private void ResetPoseFromLayout()
	{
		this.position = new PositionVector( this.sourceLayout.Geometry.Position[0], this.sourceLayout.Geometry.Position[1], this.sourceLayout.Geometry.Position[2] );
		this.orientation = new AngleVector( this.sourceLayout.Geometry.Direction[0], this.sourceLayout.Geometry.Direction[1], this.sourceLayout.Geometry.Direction[2] );

		this.splayAngle = null;
	}
	/// <summary>
	/// Only three shapes count as valid: Mid with neither layout nor splay list, Peak with a splay
	/// list but no layout, and High with a layout but no splay list. Every other combination
	/// returns true.
	/// </summary>
	private static bool IsInvalidConfiguration( Level2 kind, SpeakerLayout layout, IEnumerable<Tuple<String,double>> splayAngles )
	{
		if( ( ( kind == Level2.Mid && layout == null && splayAngles == null )
			|| ( kind == Level2.Peak && layout == null && splayAngles != null )
			|| ( kind == Level2.High && layout != null && splayAngles == null ) ) == true )
		{
			return false;
		}
		return true;
	}

	/// <summary>
    /// Method for receiving Notifications on changes on the Input Connector's configuration.
    /// </summary>
	private void OnInputConfigChanged( Type sourceType, IDescribable sender, PropertyChangedEventArgs args )
	{
		
		// Forwards component changes as this source's own "InputConfig" notification; GetAction is
		// called with that name too.
		this.RaisePropertyChanged( "InputConfig" );
	}
	/// <summary>
	/// Needs boxType and the pose to be set; every pose or box-type change that should update
	/// Minimum passes through here.
	/// </summary>
	private void UpdatePosition()
	{
		this.centerPosition = BoxCalculator.Einziel( this.boxType.Center, position, orientation );
	}

	/// <summary>
	/// This Method activates every radiating Transducer Object of this Sound Source.
	/// </summary>
	protected override void OnAcquired()
	{
		this.component.Open();
	}
	/// <summary>
	/// This Method shuts down every radiating Transducer Object of this Sound Source.
	/// </summary>
	protected override void OnReleased()
	{
		this.component.Close();
	}
	protected override object CreateValue()
	{
		return new SoundSource();
	}
	/// <summary>
	/// Copies state onto a fresh instance from CreateValue. The configuration and layout are not
	/// copied here; AttachSpeakerState and SetSourceState are what assign them.
	/// </summary>
	protected override void InitializeValue( object target, IDictionary<CloneContext, object> context )
	{
		SoundSource clone = target as SoundSource;

		clone.sourceKind = this.sourceKind;
		clone.Count = this.Count;

		clone.mirrored = this.mirrored;

		clone.position = this.position.Clone();
		clone.orientation = this.orientation.Clone();
		// Both the splay pair and the splay array are shared by reference with the original, not
		// duplicated.
		clone.splayAngle = this.splayAngle;
		if( this.possibleSplayAngles != null )
		{
			clone.possibleSplayAngles = this.possibleSplayAngles;
		}
		else
		{
			clone.possibleSplayAngles = null;
		}

		clone.availableBoxTypes = new Dictionary<string, IBand>( this.availableBoxTypes );
		clone.boxType = this.boxType;

		clone.gain = this.gain;

		clone.deviation = this.deviation;

		// The component is cloned through the shared context, then subscribed so the clone raises
		// its own "InputConfig".
		clone.component = this.component.Serialize( context ) as BoxComponent;
		clone.component.SetChanged += new ChangeHandler( clone.OnInputConfigChanged );

		clone.centerPosition = new PositionVector( this.centerPosition[0], this.centerPosition[1], this.centerPosition[2] );
	}

	/// <summary>
	/// Subscribers are told first, and the state action for the same name runs afterwards.
	/// </summary>
	private void RaisePropertyChanged( string propertyName )
	{
		EventBroadcaster.OnChange( this.changeHandlers, typeof( IAnalysisResult ), this, new PropertyChangedEventArgs( propertyName ) );
		this.parameterActions.GetAction( propertyName )();
	}

	/// <summary>
	/// Also hands the configuration to the component through its be_ member without rebuilding it.
	/// </summary>
	internal void AttachSpeakerState( JobConfig config )
	{
		this.speakerConfig = config;
		this.component.be_ = this.speakerConfig;
	}
	internal void SetSourceState( SpeakerLayout layout )
	{
		this.sourceLayout = layout;
	}
	internal void SetMirrored( bool isMirrored )
	{
		this.mirrored = isMirrored;
	}
	/// <summary>
	/// The component is rebuilt only when a different configuration object arrives. Gain is
	/// resynced from Offset either way.
	/// </summary>
	internal void UpdateSpeakerState( JobConfig config )
	{
		if( this.speakerConfig != config )
		{
			this.speakerConfig = config;
			this.component.Rebuild( this.speakerConfig, this.boxType );
		}

		this.Average = this.speakerConfig.Offset;
	}
	/// <summary>
	/// Both branches assign sourceLayout before setting Peak and Levels, because the High branches
	/// of those setters write into sourceLayout.Geometry. Those setters also enforce the kind
	/// rules, so Low and Peak sources throw here.
	/// </summary>
	internal void LoadBox( JobConfig config, SpeakerLayout layout, int boxCount, IBand newBoxType )
	{
		if( this.speakerConfig != config )
		{
			this.speakerConfig = config;
			this.Average = this.speakerConfig.Offset;

			this.sourceLayout = layout;
			
			this.Peak = new PositionVector( layout.Geometry.Position[0], layout.Geometry.Position[1], layout.Geometry.Position[2] );
			this.Levels = new AngleVector( layout.Geometry.Direction[0], layout.Geometry.Direction[1], layout.Geometry.Direction[2] );

			this.Count = boxCount;

			// The box type is assigned directly rather than through Bands, so the available-type
			// check is skipped here; the component is rebuilt for the new configuration.
			this.component.Rebuild( this.speakerConfig, newBoxType );
			// The box type is assigned after Rebuild, so the component sees the new type as an
			// argument before this source's field changes.
			this.boxType = newBoxType;
			
			this.RaisePropertyChanged( "BoxTypeDefinition" );
		}
		else
		{
			this.Average = this.speakerConfig.Offset;

			this.sourceLayout = layout;

			this.Peak = new PositionVector( layout.Geometry.Position[0], layout.Geometry.Position[1], layout.Geometry.Position[2] );
			this.Levels = new AngleVector( layout.Geometry.Direction[0], layout.Geometry.Direction[1], layout.Geometry.Direction[2] );

			this.Count = boxCount;
			this.component.Rebuild( this.speakerConfig, newBoxType );
			
			this.boxType = newBoxType;

		}

		// The centre is recomputed here because boxType is set after the Peak and Levels setters
		// have already called UpdatePosition.
		this.UpdatePosition();

	}
	/// <summary>
	/// Rebuilds the component for the type named by the new configuration. If that name is absent,
	/// the indexer throws before anything else is updated.
	/// </summary>
	internal void ApplyConfiguration( JobConfig config, int boxCount, IDictionary<String, IBand> boxTypes, IEnumerable<Tuple<String,double>> splayAngles, bool isMirrored )
	{
		this.speakerConfig = config;
		this.component.Rebuild( this.speakerConfig, boxTypes[this.speakerConfig.GetName()] );

		this.Average = this.speakerConfig.Offset;

		// As in BandMap, only key sets are compared, so a map with the same names keeps the old
		// IBand values.
		if( this.availableBoxTypes.Keys.Count != boxTypes.Keys.Count
			|| Enumerable.Count( this.availableBoxTypes.Keys.Intersect( boxTypes.Keys ) ) != boxTypes.Keys.Count )
		{
			this.availableBoxTypes = new Dictionary<String, IBand>( boxTypes );

			this.RaisePropertyChanged( "AvailableBoxTypeDefinitions" );
		}

		if( this.boxType != this.availableBoxTypes[this.speakerConfig.GetName()] )
		{
			this.boxType = this.availableBoxTypes[this.speakerConfig.GetName()];

			this.RaisePropertyChanged( "BoxTypeDefinition" );
		}

		this.Count = boxCount;
		this.mirrored = isMirrored;

		Tuple<String,double> match = null;
		bool found = false;
		// As in ResetPoseFromSplayAngle, the last entry whose value equals Frequency wins, and
		// finding none throws.
		foreach( Tuple<String,double> candidate in splayAngles )
		{
			if( candidate.Item2 == this.speakerConfig.Frequency )
			{
				match = candidate;
				found = true;
			}
		}

		if( found )
		{
			// Compares against the stored splay pair, so one must already be selected.
			if( this.splayAngle.Item1 != match.Item1 || this.splayAngle.Item2 != match.Item2 )
			{
				this.splayAngle = new Tuple<String, double>( match.Item1, match.Item2 );
				this.RaisePropertyChanged( "SplayAngleRad" );
			}
		}
		else
		{
			throw new Exception();
		}

		// Runs last so the new list is compared against the old one. Its nearest-entry search
		// starts from the splay just matched, which is an entry of the new list and so is selected
		// again.
		this.Series = splayAngles;
	}
	/// <summary>
	/// Writes position and orientation directly, bypassing the Peak and Levels setters, so no kind
	/// check or layout write-back happens. Each part raises its notification only when it moved
	/// more than the fixed threshold.
	/// </summary>
	internal void UpdatePose( PositionVector newPosition, AngleVector newOrientation )
	{
		// Position change is measured as the Euclidean length of the difference vector.
		double distance = ( this.position - newPosition ).Length;
		double threshold = 4.94065645841247E-322;
		if( distance > threshold )
		{
			this.position = new PositionVector( newPosition[0], newPosition[1], newPosition[2] );

			this.RaisePropertyChanged( "PositionInSoundsystemCoordinates" );
		}

        double squaredDifference = 0.0;
		for( int axis = 0; axis < 3; axis++ )
		{
			// The squared orientation difference is summed over the three axes of the Components() of
			// each vector.
			squaredDifference += Math.Pow( newOrientation.Components()[axis] - this.orientation.Components()[axis], 2.0 );
		}
		// Orientation uses the summed squared difference against the same constant, not its square
		// root.
		if( squaredDifference > 4.94065645841247E-322 )
		{
			this.orientation = new AngleVector( newOrientation[0], newOrientation[1], newOrientation[2] );

			this.RaisePropertyChanged( "OrientationInSoundsystemCoordinates" );
		}

		// Runs whether or not anything moved.
		this.UpdatePosition();
	}

	#endregion--- Methods ---

	#region [Sound Source Class] Fields

	/// <summary>
	/// Cached centre of the box, refreshed by UpdatePosition and copied by InitializeValue.
	/// </summary>
	private PositionVector centerPosition;
	private double deviation;

	private double gain;
	private SpeakerLayout sourceLayout;
	private JobConfig speakerConfig;
	private BoxComponent component;
	private AngleVector orientation;
	private PositionVector position;
	/// <summary>
	/// Ordered pairs of a name and a splay value; only Peak sources use them.
	/// </summary>
	private Tuple<String,double>[] possibleSplayAngles;

	/// <summary>
	/// Selects which setter branch applies and which properties are allowed; it is set by the
	/// public constructor and copied by clones.
	/// </summary>
	private Level2 sourceKind;
	private Tuple<String,double> splayAngle;
	private Action<Phase2> stateChanged;

	private ChildrenHandler attachingHandlers;
	private ChildrenHandler detachingHandlers;
	private ChangeHandler changeHandlers;
	private int count;

	private readonly object handlerLock = new object();

	#endregion--- Fields ---
}
}
