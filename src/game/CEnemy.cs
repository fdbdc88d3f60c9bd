/*
 * Drives an enemy along a waypoint path, scaring workers inside its radar zone as it walks. Once
 * its HP is used up and its death timing has passed, it is removed through EnemyBase.
 * setMovePositions must be called before activateEnemy, which resets HP, shows the enemy and
 * starts it moving; Arrived then picks each next waypoint. An optional CUniversalObject makes the
 * enemy clickable: a click stops it while that object's marker is pending, and it walks on if the
 * object's stage did not change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
 public class CEnemy : People
  {
    protected static int trigerStop = Animator.StringToHash("Stop");
    protected static int trigerGo = Animator.StringToHash("Move");
    protected static int trigerFight = Animator.StringToHash("Attack");
    protected static int trigerStopFight = Animator.StringToHash("LosingFight");
    protected static int trigerDead = Animator.StringToHash("LosingFight");
    protected static int floatDirection = Animator.StringToHash("Direction");
    protected static int stateDie = Animator.StringToHash("Base.Die");
    protected static int stateInHome = Animator.StringToHash("Base.InHome");

    List<Point> movePositions = null;
    public float max_HP = 10.0f;
    [SerializeField] float stopTime = 0.0f;
    /// <summary>
    /// Index of the waypoint being walked to, and the direction (+1 or -1) through the path.
    /// </summary>
    int moveIndex = -1;
    int step = 1;
    int indexNextPosition = 0;
    private float current_HP = 0f;

    Collider radar_zone = null;  
    public bool is_mouse_enter = false;

    CUniversalObject uniObj = null;
    bool fight_enable = false;


    public bool isFly = true;

    public AudioClip create_enemy;
    public AudioClip kill_enemy;
    public AudioClip hit_enemy;
    public AudioClip hill_enemy;
    public E_ENEMY_TYPES enemy_type;
    bool need_show_tip = true;

    protected Animator StateMashine = null;
    AudioSource audioSource = null;
    void Start()
    {
      current_HP = max_HP;
      audioSource = gameObject.GetComponent<AudioSource>();
      StateMashine = transform.Find( "image" ).GetComponent<Animator>();
      radar_zone = transform.Find("radar_zone").GetComponent<Collider>();
      uniObj = GetComponent<CUniversalObject>();
      if( uniObj ) 
      {
        rotationTransform = transform.Find( "image" );
      }
      base.Start();
      // Hidden until activateEnemy.
      setVisible( false );
      if( uniObj )
      {
        // The object is taken off its place and its 2D collider stays off until activateEnemy, so
        // it can't be clicked while inactive.
        uniObj.isClickRedirect = true;
        uniObj.isStaticPosition = true;
        uniObj.LevelStart();
        uniObj.getPlacePos().RemoveObject( uniObj );
        uniObj.GetComponent<Collider2D>().enabled = false;
      }
      isFlying = isFly;
    }
    #region public functions
    public void setMovePositions( List<Point> path )
    {
      if ( path == null ) return;
      // A copy, so later changes to the caller's list don't affect the route; the path needs at
      // least one point.
      movePositions = new List<Point>( path );
      setCurrentPosition( movePositions[0] );
      moveIndex = 1;
    }
    public void activateEnemy()
    {
      if( movePositions == null )
      {
        return;
      }
      current_HP = max_HP;
      // moveIndex -1 with step -1 makes Arrived compute -2, wrap to index 1 and set step to +1, so
      // the walk starts toward the second point.
      moveIndex = -1;
      step = -1;
      setHomePoint( movePositions[0].position, true );
      if ( movePositions.Count > 0)
      {
        StateMashine.SetTrigger( trigerGo );
        Arrived();
      }
      setVisible( true );

      if( uniObj )
      {
        uniObj.GetComponent<Collider2D>().enabled = true;
      }
    }
    #endregion
    #region unity functions
    void Update()
    {
      // A place registration made by a click is undone on the following frames.
      if( uniObj && uniObj.getPlacePos() != null )
      {
        uniObj.getPlacePos().RemoveObject( uniObj );
      }
      base.Update();
      // Scaring stops once a fight has started or the enemy is dead or hidden.
      if( isVisible() && !fight_enable && isAlive() && radar_zone )
      {
        List<CWorker> workers_in_zone = CUnitController.Instance.getWorkersInZone( radar_zone.bounds, false );
        foreach( var worker in workers_in_zone )
        {
          worker.ScareMe( this );
        }
      }
    }
    #endregion
    #region people functions
    public bool isAlive()
    {
      return current_HP > 0f;
    }
    protected override void Arrived()
    {
      // End-of-path rules: [A,B,C,D,B], with more than three points and the last equal to the
      // second, continues at index 2 and loops B, C, D. [A,B,C,A] continues at index 1. Any other
      // path, such as [A,B,C], turns at index 1 back toward A, where index -1 turns it forward to
      // index 1 again.
      moveIndex += step;
      if( moveIndex < 0 )
      {
        moveIndex = 1;
        step = -step;
      }
      else 
      if( moveIndex >= movePositions.Count )
      {
        if ((movePositions.Count > 3) && ( movePositions[movePositions.Count - 1] == movePositions[1] ) )
        {
          moveIndex = 2;
        }
        else 
        if ( movePositions[movePositions.Count - 1] == movePositions[0] )
        {
          moveIndex = 1;
        }
        else 
        {
          moveIndex = movePositions.Count - 2;
          step = -step;
        }
      }
      // Non-flying enemies move with moveMaxTo, flying ones with moveTo.
      if( isFly == false )
      {
        moveMaxTo( movePositions[moveIndex] );
      }
      else
      {
        moveTo( movePositions[moveIndex] );
      }
    }

    protected override void problemOnRoad( CUniversalObject problem )
    {
      // Turns back toward the previous waypoint: heading to 3 with step +1 becomes step -1 toward
      // 2.
      step = -step;
      moveIndex += step;
      moveMaxTo( movePositions[moveIndex] );
    }
    IEnumerator waitStopTime()
    {
      pauseMove( true );
      yield return new WaitForSeconds( stopTime );
      pauseMove( false );
    }

    #endregion
    #region fight functions
    public void startFight( CWorker warrior )
    {
      // Being in a fight stops the radar from scaring workers.
      fight_enable = true;
      pauseMove( true );
      nextDirection( warrior.transform.position, false );
      StateMashine.SetTrigger( trigerFight );
    }
    public void HitEnemy(float damage = 1.0f)
    {
      // Hits once HP is down, or while the die animation plays, are ignored, so the kill counts
      // only once.
      if( !isAlive() || StateMashine.GetCurrentAnimatorStateInfo(0).fullPathHash == stateDie )
      {
        return;
      }
      current_HP -= damage;
      if( current_HP > 0f )
      {
        return;
      }
      // Award progress and the kill sound happen once, on the hit that empties HP.
      CInGameAwards.Instance.addProgress( "ach_ghost", 1 );
      CSoundManager.StartSound(this, audioSource, kill_enemy);
      if( uniObj )
      {
        // With a universal object, the enemy plays its attack facing the object's first worker and
        // is removed after the stage's work time. Otherwise it stops, plays its death trigger and
        // is removed after that clip.
        StateMashine.SetTrigger( trigerFight );
        nextDirection( ((Component)uniObj.getFirstWorker()).transform.position, false );
        StartCoroutine( destroyObjEnemy() );
      }
      else
      {
        fight_enable = false;
        pauseMove( true );
        StateMashine.SetTrigger( trigerDead );
        StartCoroutine( destroyEnemy() );
      }
    }
    protected virtual IEnumerator destroyEnemy()
    {
      // Waits one frame so the Animator reports the state entered by the trigger.
      yield return null;
      AnimatorStateInfo StateInfo = StateMashine.GetCurrentAnimatorStateInfo( 0 );
      // Real playing time: a 2 s clip at speed 1 with multiplier 2 lasts 1 s.
      float length = StateInfo.length / (StateInfo.speed * StateInfo.speedMultiplier );
      yield return new WaitForSeconds( length );
      StateMashine.SetTrigger( trigerStop );
      setVisible( false );
      EnemyBase.DestroyEnemy( this );
    }

    protected virtual IEnumerator destroyObjEnemy()
    {
      // The extra 0.001 s puts the removal just after the stage's work time.
      float length = uniObj.config.getCurrentStage().WorkTime + 0.001f;
      yield return new WaitForSeconds( length );
      StateMashine.SetTrigger( trigerStop );
      setVisible( false ); 
      EnemyBase.DestroyEnemy( this );
    }

    IEnumerator destroyUniversalEnemy()
    {
      CUniversalObject uniObj = gameObject.GetComponent<CUniversalObject>();
      float time = uniObj.config.getCurrentStage().WorkTime;
      uniObj.startWorking(uniObj.getFirstWorker());
      yield return new WaitForSeconds( time );
      yield return new WaitForSeconds( 0.5f );
    }
    #endregion

    #region Input Handlers
    void OnMouseEnter()
    {
      // Hovering is ignored while a UI panel is open.
      if( CLevelController.Instance.isUIPanelVisible())
      {
        return;
      }
      is_mouse_enter = true;
    }

    IEnumerator showArrow()
    {
      // need_show_tip blocks a second tip while one is shown, and is set again after three
      // seconds.
      if( need_show_tip == false )
      {
        yield break;
      }
      need_show_tip = false;
      GameObject tip = transform.Find( "tip" ).gameObject;
      if( tip == null )
      {
        yield break;
      }
      tip.SetActive( true );
      yield return new WaitForSeconds( 3.0f );
      tip.SetActive( false );
      need_show_tip = true;
    }

    void OnMouseExit()
    {
      is_mouse_enter = false;
    }

    void OnMouseUp()
    {
      if( isAlive() && uniObj ) 
      {
        // For this click only, the object is registered as dangerous at the nearest waypoint, and
        // its OnMouseUp runs with redirect turned off before the flag is restored.
        uniObj.placePos = CWaypoins.Instance.getNearPoint( transform.position );
        uniObj.setCurentDanger( true );
        uniObj.getPlacePos().AddObject( uniObj );
        uniObj.isClickRedirect = false;
        uniObj.OnMouseUp();
        uniObj.isClickRedirect = true;
        // If the click set no marker, the enemy keeps walking.
        if( uniObj.getVMarkerState() <= 0 )
        {
          return;
        }
        ForceStop( true );
        StateMashine.SetTrigger( trigerStop );
        // Stops and faces down while the marker is pending.
        nextDirection( transform.position + Vector3.down, false );
        StartCoroutine( CancelCheck( uniObj.config.current_stage ) );
      }
    }
    IEnumerator CancelCheck( int startStage )
    {
      // One frame later, the place registration from the click is removed again.
      yield return null;
      uniObj.placePos.RemoveObject( uniObj );
      while( uniObj.getVMarkerState() > 0 )
      {
        yield return null;
      }
      // Walking resumes only if the object's stage is still the one it had at the click.
      if( uniObj.config.current_stage == startStage )
      {
        ForceStop( false );
        StateMashine.SetTrigger( trigerGo );
      }
    }
    #endregion
  }
}
