/*
 * A citizen that faces down-right at start and, when sent to the castle, walks to the unit
 * controller's place and disappears on arrival.
 */
using UnityEngine;

namespace game
{
  public class Citizen : People
  {
    void Start()
    {
      base.Start();
      nextDirection( transform.position + new Vector3( 1f, -1f ), true );
    }

    public void HideInCastle()
    {
      setHomePoint( CUnitController.Instance.place_pos.position, false );
      goHome();
    }

    protected override void Arrived()
    {
      setVisible( false );
    }
  }
}
