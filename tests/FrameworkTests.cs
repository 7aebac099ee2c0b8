/*
 * Exercises the framework's math, array, pool, pair and singleton helpers, with each test building
 * its inputs by hand and checking results worked out in advance. General matrices are built
 * through M, and the fixed sizes through Matrix2 and Matrix3. Array tests call the static
 * TwoDimensionalArrayTools through the Arrays alias. The pool, particle and singleton tests first
 * start the game with LaunchReturning, so that the scene objects they Find exist.
 */
using System.Collections.Generic;
using DorreMex.DontLetItFall;
using DorreMex.Framework.Controls;
using DorreMex.Framework.Math;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;
using Xunit;
using Arrays = DorreMex.Framework.Math.TwoDimensionalArrayTools;

namespace DorreMex.Tests
{
    public class FrameworkTests : Game
    {
        /// <summary>
        /// Builds a general Matrix sized from the array's own dimensions, so callers pass only the
        /// values.
        /// </summary>
        private static Matrix M(float[,] values) => new Matrix(values.GetLength(0), values.GetLength(1), values);

        [Fact]
        public void EigenValuesOfDiagonalMatrixAreItsDiagonal()
        {
            // The characteristic equation λ² − 5λ + 6 = 0 has roots 2 and 3, and they must come
            // back in that order.
            float[] roots = new Matrix2(new float[,] { { 2, 0 }, { 0, 3 } }).EigenValues();

            Assert.Equal(new float[] { 2, 3 }, roots);
        }

        [Fact]
        public void RotationHasComplexEigenValuesSoNoRealOne()
        {
            // For this quarter turn λ² + 1 = 0 has a negative discriminant (−4), so the result is
            // an empty array rather than complex roots.
            Assert.Empty(new Matrix2(new float[,] { { 0, -1 }, { 1, 0 } }).EigenValues());
        }

        [Fact]
        public void MatrixArithmeticTransposeAndTrace()
        {
            Matrix a = M(new float[,] { { 1, 2, 3 }, { 4, 5, 6 } });
            Matrix b = M(new float[,] { { 1, 1, 1 }, { 2, 2, 2 } });

            Assert.Equal(new float[,] { { 2, 3, 4 }, { 6, 7, 8 } }, (a + b).GetArray());
            Assert.Equal(new float[,] { { 0, 1, 2 }, { 2, 3, 4 } }, (a - b).GetArray());
            // a times its transpose is 2×2: 1+4+9 = 14, 4+10+18 = 32, 16+25+36 = 77.
            Assert.Equal(new float[,] { { 14, 32 }, { 32, 77 } }, (a * a.Transpose()).GetArray());
            Assert.Equal(new float[,] { { 2, 4, 6 }, { 8, 10, 12 } }, (a * 2).GetArray());
            Assert.Equal(new float[,] { { 0.5f, 1, 1.5f }, { 2, 2.5f, 3 } }, (a / 2).GetArray());
            // The trace sums the diagonal: 1 + 5 + 9 = 15.
            Assert.Equal(15f, M(new float[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } }).Trace());
        }

        [Fact]
        public void GaussianEliminationPivotsOnTheLargestValueOfEachColumn()
        {
            Matrix m = M(new float[,] { { 1, 2 }, { 3, 4 } });

            // Elimination changes m in place and reports each pivot it used.
            m.ApplyGaussianElimination(out List<int> pivotIndices, out List<float> pivotValues);

            Assert.Equal(new[] { 0, 1 }, pivotIndices);
            // Column 0's largest magnitude is 3, so that row leads and is divided to (1, 4/3).
            // Removing it from (1, 2) leaves 2 − 4/3 = 2/3 as the second pivot.
            Assert.Equal(3f, pivotValues[0]);
            Assert.Equal(2f / 3f, pivotValues[1], 5);
            // m must end with 1, 0 and 1 at [0,0], [0,1] and [1,1], so the entry above the second
            // pivot is also cleared.
            Assert.Equal(1f, m[0, 0], 5);
            Assert.Equal(0f, m[0, 1], 5);
            Assert.Equal(1f, m[1, 1], 5);
        }

        [Fact]
        public void DeterminantAndInverseOfTwoAndThreeSquareMatrices()
        {
            Matrix2 two = new Matrix2(new float[,] { { 4, 7 }, { 2, 6 } });
            // 4·6 − 7·2 = 10, so the inverse is (1/10)·[[6, −7], [−2, 4]].
            Assert.Equal(10f, two.Determinant());
            two.Inverse(out Matrix2 inverse2);
            Assert.Equal(new float[,] { { 0.6f, -0.7f }, { -0.2f, 0.4f } }, inverse2.GetArray());

            Matrix3 three = new Matrix3(new float[,] { { 2, 0, 0 }, { 0, 4, 0 }, { 1, 0, 1 } });
            // Expanding along the first row gives 2·(4·1 − 0·0) = 8.
            Assert.Equal(8f, three.Determinant());
            three.Inverse(out Matrix3 inverse3);
            // The inverse is checked through its product with the original, which must equal the
            // identity exactly.
            Assert.Equal(Matrix3.identity.GetArray(), (three * inverse3).GetArray());
        }

        [Fact]
        public void SingularMatrixHasNoInverse()
        {
            // Both determinants are zero because one row is twice another, and Inverse reports
            // this with a null out value.
            M(new float[,] { { 1, 2 }, { 2, 4 } }).Inverse(out Matrix inverse2);
            M(new float[,] { { 1, 2, 3 }, { 2, 4, 6 }, { 0, 1, 1 } }).Inverse(out Matrix inverse3);

            Assert.Null(inverse2);
            Assert.Null(inverse3);
        }

        [Fact]
        public void Matrix3TransformsPointsAndGivesBackItsEulerAngles()
        {
            Matrix3 translation = new Matrix3(new float[,] { { 1, 0, 2 }, { 0, 1, 3 }, { 0, 0, 1 } });
            // The third column holds the translation (2, 3), so (1, 1) maps to (3, 4).
            Assert.Equal(new Vector2(3, 4), translation.TransformPoint(new Vector2(1, 1)));

            // Building a matrix from Euler angles and reading them back must round-trip to within
            // three decimals.
            Vector3 angles = Matrix3.CreateFromEulerAnglesDeg(20, 30, 40).GetEulerAnglesDegMaxPitch();

            Assert.Equal(20f, angles.x, 3);
            Assert.Equal(30f, angles.y, 3);
            Assert.Equal(40f, angles.z, 3);
        }

        [Fact]
        public void TwoDimensionalArrayTools()
        {
            float[,] a = { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } };

            Assert.Equal(new float[,] { { 1, 4, 9 }, { 16, 25, 36 }, { 49, 64, 81 } }, Arrays.HadamardProduct(a, a));
            Assert.Equal(45f, Arrays.Sum(a));
            Assert.Equal(new float[,] { { 1, 4, 7 }, { 2, 5, 8 }, { 3, 6, 9 } }, Arrays.Transpose(a));
            // A 3×3 window centred on (1, 1) of a 3×3 array is the whole array.
            Assert.Equal(new float[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } }, Arrays.ComputeWindowCenteredAtPoint(a, 3, 3, 1, 1));

            float[,] v = { { 3, 4 } };
            // √(3² + 4²) = 5, and dividing by it gives (0.6, 0.8).
            Assert.Equal(5f, Arrays.Norm(v));
            float[,] normalized = new float[1, 2];
            Arrays.Normalize(v, ref normalized);
            Assert.Equal(new float[,] { { 0.6f, 0.8f } }, normalized);

            float[,] b = new float[2, 2];
            Arrays.Fill(ref b, 4);
            Arrays.MultiplyInPlace(ref b, 3);
            Arrays.DivideInPlace(ref b, 2);
            // Fill 4, times 3 is 12, divided by 2 is 6. The division by zero then leaves the
            // values at 6.
            Arrays.DivideInPlace(ref b, 0);
            Assert.Equal(new float[,] { { 6, 6 }, { 6, 6 } }, b);

            float[,] big = new float[5, 5];
            Arrays.Fill(ref big, 0);
            // Writing the 3×3 into the 5×5 centred on (2, 2) puts a's centre value 5 at big[2, 2].
            Arrays.SetWindowValuesCenteredAtPoint(ref big, a, 2, 2);
            Assert.Equal(5f, big[2, 2]);
            // With a margin of 1 both ways, (1, 3) keeps its neighbours inside indices 0–4, while
            // (4, 2) would need index 5.
            Assert.True(Arrays.IsPointInsideEnough(big, 1, 3, 1, 1));
            Assert.False(Arrays.IsPointInsideEnough(big, 4, 2, 1, 1));
        }

        [Fact]
        public void ConvolutionIsZeroWhereTheKernelPassesAnEdge()
        {
            float[,] a = new float[4, 4];
            Arrays.Fill(ref a, 1);
            float[,] kernel = { { 0, 1, 0 }, { 1, 1, 1 }, { 0, 1, 0 } };
            float[,] result = new float[4, 4];

            // Each interior cell of an all-ones array under the plus-shaped kernel sums five ones.
            Arrays.Convolute(a, kernel, Arrays.ConvolutionMethod.ZeroOutOfBounds, ref result);

            Assert.Equal(5f, result[1, 2]);
            // With ZeroOutOfBounds, a cell whose kernel reaches past the border is 0, not the
            // partial sum of 4 that padding with zeros would give.
            Assert.Equal(0f, result[0, 2]);
            Assert.Equal(0f, result[3, 3]);
        }

        [Fact]
        public void PoolsGrowByOneOrByDoublingAndTakeBackTheirObjects()
        {
            LaunchReturning();
            ObjectPool balls = Find("BallPool").GetComponent<ObjectPool>();
            // Clearing first makes the counts start from the pool's own state rather than from
            // objects earlier play took.
            balls.Clear();
            for (int i = 0; i < 11; i++)
            {
                balls.PoolTake();
            }
            // After 11 takes the pool holds 20 children, and after 21 it holds 40, so this pool
            // grows by doubling.
            Assert.Equal(20, balls.transform.childCount);
            for (int i = 0; i < 10; i++)
            {
                balls.PoolTake();
            }
            Assert.Equal(40, balls.transform.childCount);

            GameObject holder = new GameObject("Pool");
            // The holder starts inactive so that the pooled object and the initial count are in
            // place before the component initialises on activation.
            holder.SetActive(false);
            ObjectPool pool = holder.AddComponent<ObjectPool>();
            pool.m_PooledObject = new GameObject("Item");
            pool.m_InitialCount = 2;
            holder.SetActive(true);
            GameObject first = pool.PoolTake();
            pool.PoolTake();
            pool.PoolTake();
            // Starting from 2, the third take grows the pool by exactly one.
            Assert.Equal(3, holder.transform.childCount);

            pool.Clear();
            // Clear only deactivates taken objects, while HardClear destroys them; that is why the
            // check uses Unity's == null and not Assert.Null.
            Assert.False(first.activeSelf);
            pool.HardClear();
            Assert.True(first == null);

            pool.m_ExtensionMethod = ObjectPool.ExtensionMethod.Double;
            pool.m_InitialCount = 0;
            // Doubling from an initial count of 0 must still hand out an object.
            Assert.NotNull(pool.PoolTake());
        }

        [Fact]
        public void PooledParticleGoesBackToItsPoolWhenItStops()
        {
            LaunchReturning();
            ObjectPool pool = Find("LeftZoneOKParticles").GetComponent<ObjectPool>();
            GameObject particle = pool.PoolTake();
            particle.GetComponent<ParticleSystem>().Play();

            // Waiting past the particle's run lets it stop and go back to its pool, which shows as
            // the object being deactivated.
            Player.Wait(1.1f);

            Assert.False(particle.activeSelf);
        }

        [Fact]
        public void PairsReverse()
        {
            Pair<int> pair = new Pair<int>(1, 2);

            // Reverse returns a new swapped pair, while ReverseInPlace swaps this one, so the
            // later checks see (2,1).
            Assert.Equal("(2,1)", pair.Reverse().ToString());
            pair.ReverseInPlace();
            Assert.Equal("new Pair<System.Int32>(2,1)", pair.GetInstanciationString());
            Assert.Equal(2, new GenericPair<int, int>(pair).First);
        }

        [Fact]
        public void SingletonsStayAndComponentSingletonsFollowTheLoadedScene()
        {
            LaunchReturning();
            GameController first = GameController.Instance;
            ControlManager controls = ControlManager.Instance;

            // Launching again reloads the scene: ControlManager keeps its instance, while
            // GameController is replaced by the new scene's Game.
            Launch();

            Assert.Same(controls, ControlManager.Instance);
            Assert.NotSame(first, GameController.Instance);
            Assert.Same(Scene.Game, GameController.Instance);
        }
    }
}
