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
    public class WormEnemy: BaseEnemy
    {
        protected CanvasPoint point;
        public CanvasPoint Point { get { return point; } }

        override public EnemyType Type { get {return EnemyType.Worm;} }
        public WormEnemy( EnemiesManager manager, EnemyInstance instanceInfo ): base( manager, instanceInfo )
        {
            InitPosition();
            RegisterCallbacks( true );
        }

        protected void InitPosition()
        {
            Microsoft.Xna.Framework.Point projPoint = manager.Canvas.Web.FindClosestPointOnWeb( new Microsoft.Xna.Framework.Point( (int)pos.X, (int)pos.Y ) );
            point = new CanvasPoint( manager.Canvas, projPoint );

            if( point.threads.Count > 1 )
            {
                point.threads.RemoveRange(1, point.threads.Count-1);
            }

            pos = new Vector2( projPoint.X, projPoint.Y );

            Vector2 newDir = new Vector2( (float)point.threads[ 0 ].DirNorm.X, (float)point.threads[ 0 ].DirNorm.Y );
            float dot = Vector2.Dot( dir, newDir );

            if( dot >=0 )
            {
                dir = newDir;
            }
            else
            {
                dir = -newDir;
            }
        }

        protected virtual void RegisterCallbacks( bool register )
        {
            if( register )
            {
                Canvas.ThreadsAddedEvent += OnThreadsAddedToCanvas;
            }
            else
            {
                Canvas.ThreadsAddedEvent -= OnThreadsAddedToCanvas;
            }
        }

        override public void LoadContent()
        {
            base.LoadContent();
        }

        override public void UnloadContent()
        {
            RegisterCallbacks( false );
            base.UnloadContent();
        }

        override public void Reset( Vector2 pos, Vector2 dir )
        {
            base.Reset( pos, dir );
            InitPosition();
        }

        override public void Update( float deltaTime )
        {
            if( Dead )
            {
                base.Update( deltaTime );
                return;
            }

            UpdateMovement( deltaTime );

            for( int playerInd=0; playerInd<manager.Canvas.PlayerManager.NumPlayers; ++playerInd )
            {
                Player player = manager.Canvas.PlayerManager.GetPlayer( playerInd );
                Player.KillReason killReason = CheckKillPlayer( player );

                if( killReason != Player.KillReason.NotKilled )
                {
                    player.KillPlayer( killReason, player.Pos, this );
                }
            }

            base.Update( deltaTime );
        }

        override public void Render( float deltaTime )
        {
            if( !Dead )
            {
                base.Render( deltaTime );
            }
        }

        override public void DebugRender()
        {
            if( Dead )
            {
                return;
            }

            Vector3 v3pos = new Vector3( pos.X, pos.Y, 0f );
            manager.Drawer.DrawCircle( v3pos, new Vector3( 0f, 0f, 1f ), setupInfo.CollisionCircleRadius, 8, Color.Orange );
        }

        protected virtual void UpdateMovement( float deltaTime )
        {
            float deltaL = setupInfo.Speed * BaseEnemy.SpeedFactor * deltaTime;

            float dot = (float)point.threads[ 0 ].DirNorm.X * dir.X + (float)point.threads[ 0 ].DirNorm.Y * dir.Y;
            float dirSign = dot >= 0 ? 1 : -1;
            float t = point.threads[ 0 ].GetTFromPoint( pos );
            float deltaT = deltaL / point.threads[0].Length;
            float newT = t + dirSign * deltaT;

            while( newT<0 || newT>1 )
            {
                if( newT<0 )
                {
                    deltaL = -newT * point.threads[ 0 ].Length;
                    point.threads[ 0 ] = point.threads[ 0 ].Prev;
                    dir = new Vector2( (float)-point.threads[ 0 ].DirNorm.X, (float)-point.threads[ 0 ].DirNorm.Y );
                    deltaT = deltaL / point.threads[ 0 ].Length;
                    newT = 1 - deltaT;
                }
                else
                {
                    deltaL = (newT-1) * point.threads[ 0 ].Length;
                    point.threads[ 0 ] = point.threads[ 0 ].Next;
                    dir = new Vector2( (float)point.threads[ 0 ].DirNorm.X, (float)point.threads[ 0 ].DirNorm.Y );
                    deltaT = deltaL / point.threads[ 0 ].Length;
                    newT = deltaT;
                }
            }

            Vector2 startPoint = new Vector2( (float)point.threads[ 0 ].StartPoint.X, (float)point.threads[ 0 ].StartPoint.Y );
            Vector2 endPoint = new Vector2( (float)point.threads[ 0 ].EndPoint.X, (float)point.threads[ 0 ].EndPoint.Y );

            pos = (1-newT)*startPoint + newT*endPoint;
            point.pos = new Microsoft.Xna.Framework.Point( (int)pos.X, (int)pos.Y );
        }

        public virtual Player.KillReason CheckKillPlayer( Player player )
        {
            float dst = Vector2.Distance( player.ActorPos, pos );
            bool overlap = dst <= CollisionCircleRadius + player.CollisionCircleRadius;
            if( overlap )
            {
                return Player.KillReason.EnemyHitPlayer;
            }

            return Player.KillReason.NotKilled;
        }

        public void OnThreadsAddedToCanvas( object sender )
        {
            if( Dead )
            {
                return;
            }

            point.pos = Canvas.Web.FindClosestPointOnWeb( point.pos );
            Canvas.Web.FindThreads( point.pos, ref point.threads );

            while( point.threads.Count > 1 )
            {
                float dot = Math.Abs( dir.X * (float)point.threads[ 0 ].DirNorm.X + dir.Y * (float)point.threads[ 0 ].DirNorm.Y );

                if( dot > 0.001f )
                {
                    point.threads.RemoveRange(1, point.threads.Count-1);
                }
                else
                {
                    point.threads.RemoveAt(0);
                }
            }            
        }
    }  
}
