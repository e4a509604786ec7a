using System;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework;
using Shared.Graphics;
using Shared.Particles;

#if DESKTOP
using Microsoft.Xna.Framework.Graphics;
#endif
#if IPHONE
using Shared.Core.Graphics;
#endif

namespace Logic.Enemies
{
    public class LavaEnemy: WallEnemy
    {
        private global::Graphics.BubblesSystem bubblesSystem;

        override public EnemyType Type { get {return EnemyType.Lava;} }
        public LavaEnemy( EnemiesManager manager, EnemyInstance instanceInfo ): base( manager, instanceInfo )
        {
            bubblesSystem = new global::Graphics.BubblesSystem();

            Vector2 bubblesArea = size;
            float bubbleRadius = instanceInfo.EnemyDesc.LavaBubbles.MaxBubbleRadius;
            bubblesArea.X -= bubbleRadius*2;
            bubblesArea.Y -= bubbleRadius*2;
            Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle( (int)( center.X - bubblesArea.X ),
                                                                                            (int)( center.Y - bubblesArea.Y ),
                                                                                            (int)( 2*bubblesArea.X ),
                                                                                            (int)( 2*bubblesArea.Y ) );

            bubblesSystem.Init( manager.Graphics, manager.Content, manager.BatchRender, manager.ParticleSystemManager, instanceInfo.EnemyDesc.LavaBubbles, rect );            
        }

        override public void Update( float deltaTime )
        {
            if( Dead )
            {
                return;
            }
  
            bubblesSystem.Update( deltaTime );

            for( int playerInd=0; playerInd<Canvas.PlayerManager.NumPlayers; ++playerInd )
            {
                Player player = Canvas.PlayerManager.GetPlayer( playerInd );

                Vector2 minBorderPoint;
                if( IsCircleOverlapping( player.ActorPos, player.CollisionCircleRadius, out minBorderPoint  ) )
                {
                    player.KillPlayer( Player.KillReason.EnemyHitPlayer, player.Pos, this );
                }
            }
        }

        override public void Render( float deltaTime )
        {
            base.Render( deltaTime );

            if(!Dead)
            {
                bubblesSystem.Render( deltaTime );
            }
        }

        override public void DebugRender()
        {
            if( Dead )
            {
                return;
            }

            Shared.Graphics.DrawHelper drawer = manager.Drawer;
            drawer.DrawLine( new Vector3( Left, Top, 0 ), new Vector3( Right, Top, 0 ), Color.Red );
            drawer.DrawLine( new Vector3( Right, Top, 0 ), new Vector3( Right, Bottom, 0 ), Color.Red );
            drawer.DrawLine( new Vector3( Right, Bottom, 0 ), new Vector3( Left, Bottom, 0 ), Color.Red );
            drawer.DrawLine( new Vector3( Left, Bottom, 0 ), new Vector3( Left, Top, 0 ), Color.Red );


            bubblesSystem.DebugRender( drawer );
        }
    }
}
