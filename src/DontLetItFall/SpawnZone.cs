/*
 * Spawns falling objects from a pool on a countdown timer, tracks them for pausing, hiding and
 * sorting, and raises the difficulty as spawns accumulate. Awake builds five feature elements into
 * m_Features; they change the zone's shared interval, gravity, X position, skip count and pattern
 * count through ChangeSpeed, ChangeGravity, ChangeXSpawn, SkipSpawn and ShootPattern. Reset
 * returns every feature and counter to its start state, and an outside loop then calls
 * ManualUpdate each frame. Each counted spawn applies any rule LevelDesignData holds for the new
 * count, notifies the features, and advances or picks a delayed random event.
 */
using DorreMex.Framework.Controls;
using DorreMex.Framework.Math;
using DorreMex.Framework.PatternsAndStructures;
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public class SpawnZone : GameplayZone
    {
        enum SpawnXPosition
        {
            Left,
            Center,
            Right
        }

        public ObjectPool m_FallingObjectsPool;
        public RectTransform m_FirstBallLobbyTransform;
        public RectTransform m_FirstBallGameOverTransform;

        Controls m_Controls;

        /// <summary>
        /// Center spawns at the zone's own x, and Left and Right shift it by one fifth of the
        /// camera's horizontal size.
        /// </summary>
        SpawnXPosition m_SpawnXPosition = SpawnXPosition.Center;
        /// <summary>
        /// m_Objects holds every live spawned object. m_SortableObjects holds those not yet sent
        /// off by TrySort, oldest first.
        /// </summary>
        List<FallingObject> m_Objects = new List<FallingObject>();
        List<FallingObject> m_SortableObjects = new List<FallingObject>();

        /// <summary>
        /// Counts only counted spawns, so the first ball and a pattern's extra objects are left
        /// out. It is the key looked up in LevelDesignData and decides the tutorial sides.
        /// </summary>
        int m_SpawnIndex;

        List<LevelDesignElement> m_Features = new List<LevelDesignElement>();

        LDE_Delay m_SpawnDelayFeature;
        float m_SpawnInterval;
        /// <summary>
        /// Seconds left until the next timer tick. Every tick resets it to m_SpawnInterval.
        /// </summary>
        float m_Clock;

        LDE_ChangeX m_ChangeXFeature;

        LDE_SkipSpawn m_SkipSpawnFeature;
        /// <summary>
        /// Timer ticks still to pass without spawning.
        /// </summary>
        int m_SkipCount;

        LDE_Pattern m_PatternFeature;
        /// <summary>
        /// Extra objects of the current pattern still to spawn.
        /// </summary>
        int m_PatternObjectCount;

        LDE_Gravity m_GravityFeature;
        float m_Gravity;

        /// <summary>
        /// Counted spawns left before m_NextRandomEvent applies. It is only meaningful while an
        /// event is pending.
        /// </summary>
        int m_SpawnsBeforeRandomEvent;
        LevelDesignElement m_NextRandomEvent;

        /// <summary>
        /// Spawns left before the next star. Every call to Spawn advances it, counted or not.
        /// </summary>
        int m_SpawnsBeforeStar;

        bool m_TutorialMode = false;

        public void Awake()
        {
            // Construction order fixes the order of m_Features, and so the order in which Reset
            // and the roll loop visit the features.
            m_SpawnDelayFeature = new LDE_Delay(this, m_Features);
            m_ChangeXFeature = new LDE_ChangeX(this, m_Features);
            m_SkipSpawnFeature = new LDE_SkipSpawn(this, m_Features);
            m_PatternFeature = new LDE_Pattern(this, m_Features);
            m_GravityFeature = new LDE_Gravity(this, m_Features);
            m_Controls = new Controls(this);

            ControlManager.Instance.AddControllable(m_Controls);
        }

        /// <summary>
        /// Clears the objects but keeps the features, counters and timer as they are.
        /// </summary>
        public void SoftReset()
        {
            m_FallingObjectsPool.Clear();
            m_Objects = new List<FallingObject>();
            m_SortableObjects = new List<FallingObject>();
        }

        public Sides Reset(bool fromLobby)
        {
            Sides firstBallSide = Sides.Left;

            m_FallingObjectsPool.Clear();
            m_Objects = new List<FallingObject>();
            m_SortableObjects = new List<FallingObject>();

            // Features are reset before the first ball spawns so that the ball receives the reset
            // gravity.
            for(int i = 0; i < m_Features.Count; i++)
            {
                m_Features[i].Reset();
            }

            m_SpawnIndex = 0;
            // With the clock at zero, the first ManualUpdate in which time advances spawns at
            // once.
            m_Clock = 0;
            m_SkipCount = 0;
            m_PatternObjectCount = 0;
            m_SpawnXPosition = SpawnXPosition.Center;
            m_SpawnsBeforeRandomEvent = 0;
            m_NextRandomEvent = null;
            m_SpawnsBeforeStar = LehmerRandom.GlobalInstance.Range(5, 21);

            // In the tutorial no first ball is spawned, so the first two counted spawns use spawn
            // index 0 and 1 for their forced sides.
            m_TutorialMode = !PlayerProfile.GetInstance().HasCompletedTutorial();

            if (!m_TutorialMode)
            {
                firstBallSide = SpawnFirstBall(fromLobby);

                // After a game over the new first ball starts hidden.
                if (!fromLobby)
                {
                    HideBalls();
                }
            }
            
            return firstBallSide;
        }

        public Sides SpawnFirstBall(bool fromLobby)
        {
            Sides side;

            GameObject ball = Spawn(false, out side);
            if (fromLobby)
            {
                ball.transform.position = m_FirstBallLobbyTransform.position;
            }
            else
            {
                ball.transform.position = m_FirstBallGameOverTransform.position;
            }

            ball.GetComponent<FallingObject>().SetAsFirstBall();

            return side;
        }

        public void RefreshFirstObject()
        {
            if(m_Objects!= null)
            {
                if(m_Objects.Count > 0)
                {
                    m_Objects[0].RefreshSkin();
                }
            }
        }

        public GameObject Spawn(bool countTowardsSpawnIndex, out Sides side)
        {
            // The star check runs on every spawn, so the first ball and pattern extras also move
            // the star countdown.
            bool isStar = CheckAndRollNextStar();

            GameObject ball = m_FallingObjectsPool.PoolTake();

            FallingObject obj = ball.GetComponent<FallingObject>();

            // In the tutorial the first two spawns go to side 0 and then side 1. The helper flag
            // covers spawn indices 0 to 5, which is six spawns.
            if (m_TutorialMode && m_SpawnIndex < 2)
            {
                side = (Sides)m_SpawnIndex;
            }
            else
            {
                side = (Sides)LehmerRandom.GlobalInstance.Range(0, 2);
            }

            obj.Initialize(this, side, isStar, m_Gravity, m_TutorialMode && m_SpawnIndex < 2, m_TutorialMode && m_SpawnIndex <= GameRules.c_MaxTutorialHelperCount);
            m_Objects.Add(obj);
            m_SortableObjects.Add(obj);

            float xPos = 0;
            switch (m_SpawnXPosition)
            {
                case SpawnXPosition.Left:
                    xPos = -MainCamera.Instance.GetHorizontalSize() / 5;
                    break;
                case SpawnXPosition.Center:
                    xPos = 0;
                    break;
                case SpawnXPosition.Right:
                    xPos = MainCamera.Instance.GetHorizontalSize() / 5;
                    break;
                default:
                    break;
            }

            Vector3 xOffset = Vector3.right * xPos;

            ball.transform.position = transform.position + xOffset;

            // Only counted spawns advance the index and trigger rules, feature notifications and
            // random events.
            if(countTowardsSpawnIndex)
            {
                m_SpawnIndex++;

                LevelDesignElementType newType;
                object[] parameters;
                // The rule is looked up by the new index. For example, in easy mode the 25th
                // counted spawn adds a 2-object pattern with a 0.3 s delay.
                if (LevelDesignData.GetNewRule(m_SpawnIndex, out newType, out parameters))
                {
                    AddGameAlterer(newType, parameters);
                }

                for (int i = 0; i < m_Features.Count; i++)
                {
                    m_Features[i].ObjectSpawned();
                }

                // This runs after the rule and the notifications, so a pattern rolled here
                // overwrites any interval a rule has just set.
                CheckAndRollRandomEvent();
            }

            return ball;
        }

        public void Despawn(FallingObject o)
        {
            // The object may already have left m_SortableObjects through TrySort.
            m_Objects.Remove(o);
            if(m_SortableObjects.Contains(o))
            {
                m_SortableObjects.Remove(o);
            }
            m_FallingObjectsPool.PoolReturn(o.gameObject);
        }

        public void PausePhysics()
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                m_Objects[i].Pause();
            }
        }

        public void UnpausePhysics()
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                m_Objects[i].Unpause();
            }
        }

        public void ShowBalls()
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                m_Objects[i].Show();
            }
        }

        public void HideBalls()
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                m_Objects[i].Hide();
            }
        }

        public void ManualUpdate()
        {
            m_Clock -= Time.deltaTime;

            if (m_Clock < 0)
            {
                if (m_SkipCount > 0)
                {
                    m_SkipCount--;
                }
                else
                {
                    Sides side;
                    if (m_PatternObjectCount > 0)
                    {
                        Spawn(false, out side);
                        m_PatternObjectCount--;
                        if (m_PatternObjectCount == 0)
                        {
                            m_SpawnDelayFeature.Apply();
                        }
                    }
                    else
                    {
                        Spawn(true, out side);
                    }
                }
                m_Clock = m_SpawnInterval;
            }
        }

        /// <summary>
        /// Only the oldest unsorted object is tried. If Go returns false, it stays at the front for
        /// the next call.
        /// </summary>
        public void TrySort(float direction, float yFactor)
        {
            if(m_SortableObjects.Count > 0)
            {
                bool goOK = m_SortableObjects[0].Go(direction, yFactor);
                if (goOK)
                {
                    m_SortableObjects.RemoveAt(0);
                }
            }
        }

        public bool CheckAndRollNextStar()
        {
            bool isStar = false;

            // A star comes when the countdown is already zero, and the new roll is decremented on
            // the same call. So a countdown of r at Reset makes the (r+1)th spawn a star, and
            // after a new roll r the next star is the rth spawn.
            if (m_SpawnsBeforeStar == 0)
            {
                isStar = true;
                m_SpawnsBeforeStar = LehmerRandom.GlobalInstance.Range(5, 21);
            }

            m_SpawnsBeforeStar--;

            return isStar;
        }

        /// <summary>
        /// Each argument must be boxed as the exact type cast here, and an unhandled type throws.
        /// </summary>
        public void AddGameAlterer(LevelDesignElementType type, params object[] arguments)
        {
            switch (type)
            {
                case LevelDesignElementType.SpawnDelay:
                    m_SpawnDelayFeature.ChangeDelay((float)arguments[0]);
                    break;
                case LevelDesignElementType.Skip:
                    m_SkipSpawnFeature.AddAllowedSkipCount((int)arguments[0]);
                    break;
                case LevelDesignElementType.PatternAdd:
                    m_PatternFeature.AddNewPattern((int)arguments[0], (float)arguments[1]);
                    break;
                case LevelDesignElementType.PatternChangeSpeed:
                    m_PatternFeature.ChangePatternSpeed((float)arguments[0]);
                    break;
                case LevelDesignElementType.ChangeX:
                    m_ChangeXFeature.ChangeMode((LDE_ChangeX.ChangeXMode)arguments[0]);
                    break;
                case LevelDesignElementType.Gravity:
                    m_GravityFeature.ChangeGravity((float)arguments[0]);
                    break;
                default:
                    throw new System.Exception("Unknown LDE Type");
            }
        }

        /// <summary>
        /// With no event pending, one rollable feature is chosen uniformly and given a countdown.
        /// If none is rollable, the roll is tried again on the next counted spawn. While an event
        /// is pending, each counted spawn decrements the countdown. For example, a countdown of 4
        /// chosen at spawn n applies at spawn n+4, and spawn n+5 picks a new event.
        /// </summary>
        public void CheckAndRollRandomEvent()
        {
            if (m_NextRandomEvent == null)
            {
                List<LevelDesignElement> rollables = new List<LevelDesignElement>();

                for (int i = 0; i < m_Features.Count; i++)
                {
                    if (m_Features[i].CanBeRolled())
                    {
                        rollables.Add(m_Features[i]);
                    }
                }

                if (rollables.Count > 0)
                {
                    m_NextRandomEvent = rollables[LehmerRandom.GlobalInstance.Range(0, rollables.Count)];
                    m_SpawnsBeforeRandomEvent = MathTools.RandomGaussianRange(3, 11, LehmerRandom.GlobalInstance);
                }
            }
            else
            {
                m_SpawnsBeforeRandomEvent--;
                if (m_SpawnsBeforeRandomEvent == 0)
                {
                    m_NextRandomEvent.Apply();
                    m_NextRandomEvent = null;
                }
            }
        }

        public void ChangeSpeed(float delayBetweenSpawns)
        {
            m_SpawnInterval = delayBetweenSpawns;
        }

        public void ChangeGravity(float gravity)
        {
            m_Gravity = gravity;
        }

        public void ChangeXSpawn(bool allowSame)
        {

            SpawnXPosition newSpawnXPosition;
            if(allowSame)
            {
                newSpawnXPosition = (SpawnXPosition)LehmerRandom.GlobalInstance.Range(0, 3);
            }
            else
            {
                // The current position is excluded, so for Center the choice is between Left and
                // Right.
                List<int> xPositions = new List<int>();

                for (int i = 0; i < 3; i++)
                {
                    if ((int)m_SpawnXPosition != i)
                    {
                        xPositions.Add(i);
                    }
                }

                newSpawnXPosition = (SpawnXPosition)MathTools.GetRandomNonDuplicates<int>(xPositions, 1, LehmerRandom.GlobalInstance)[0];
            }

            m_SpawnXPosition = newSpawnXPosition;
        }

        public void SkipSpawn(int skipCount)
        {
            m_SkipCount = skipCount;
        }

        public void ShootPattern(float delayBetweenSpawns, int spawnCount)
        {
            m_SpawnInterval = delayBetweenSpawns;
            // The counted spawn that fired the pattern is its first object, so only spawnCount
            // minus 1 extras remain.
            m_PatternObjectCount = spawnCount - 1;
        }

        public FallingObject GetFirstObject()
        {
            // Throws when no unsorted object is left.
            return m_SortableObjects[0];
        }

        /// <summary>
        /// Applies every rule with a key from 0 to 299 in key order, giving the final difficulty at
        /// once. In easy mode that ends at a 0.3 s delay, gravity 3.5, patterns of 2, 3 and 4
        /// objects all at 0.2 s, and Random X mode. Setting the index to 300 puts it past the
        /// largest key, 200, so no further rule fires.
        /// </summary>
        public void ActivateLateGame()
        {
            LevelDesignElementType newType;
            object[] parameters;

            for (int i = 0; i < 300; i++)
            {
                if (LevelDesignData.GetNewRule(i, out newType, out parameters))
                {
                    AddGameAlterer(newType, parameters);
                }
            }

            m_SpawnIndex = 300;
        }
    }
}
