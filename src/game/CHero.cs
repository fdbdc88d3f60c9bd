/*
 * A hero worker that registers itself with CUnitController on its first Update, never treats an
 * object as a road problem, and hides its shine effect when hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
  public class CHero : CWorker
  {
    private bool isAutoConnect = true;

    void Start()
    {
      // A mirrored world scale is undone by flipping the local x scale.
      if( transform.lossyScale.x < 0 )
      {
        transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
      }
      // Start runs before the first Update clears this flag, so base.Start does run here.
      if( isAutoConnect == false )
        return;
      base.Start();
    }

    void Update()
    {
      if( isAutoConnect )
      {
        isAutoConnect = false;
        CUnitController.Instance.AddHero( this );
      }
      base.Update();
    }

    public void UpgradeHero(int offset)
    {
      // A warrior becomes a king; any other type becomes a queen.
      hero_type = (hero_type == E_PEOPLE_TYPE.E_HERO_WARRIOR) ? E_PEOPLE_TYPE.E_KING : E_PEOPLE_TYPE.E_QUEEN;
      ToolsActivator activator = GetComponentInChildren<ToolsActivator>();
      activator.setOffset(1);
      activator.setSecondOffset(offset);
      setEffectByName("shine", true);
    }

    private void fightWithEnemy( CEnemy _enemy )
    {
      if( hero_type == E_PEOPLE_TYPE.E_TIME )
      {
        return;
      }
      pauseMove( true );
      nextDirection( _enemy.transform.position, false );
      setStateTrigger( trigerFight );
    }

    IEnumerator delayedStopWorking()
    {
      yield return new WaitForSeconds( 2.0f );
      StopWorking(getTarget());
    }

    protected override bool thisIsProblem( CUniversalObject obj )
    {
      return false;
    }
    
    public override void setVisible( bool b )
    {
      base.setVisible( b );
      if( b )
      {
        return;
      }
      Transform shine = transform.Find( "shine" );
      if( shine )
      {
        shine.GetComponent<Renderer>().enabled = b;
      }
    }
  }
}
