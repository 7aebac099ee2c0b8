using DorreMex.DontLetItFall;
using DorreMex.Framework.Math;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class FrameworkTests : Game
    {
        [Fact]
        public void EigenValuesOfDiagonalMatrixAreItsDiagonal()
        {
            float[] roots = new Matrix2(new float[,] { { 2, 0 }, { 0, 3 } }).EigenValues();

            Assert.Equal(new float[] { 2, 3 }, roots);
        }

        [Fact]
        public void ProfileValueIsCipheredAndReadsBackWithSamePassword()
        {
            PlayerProfile saved = new PlayerProfile();
            saved.Initialize();
            saved.AddCurrency(1234, true, false);
            UnityEngine.StandIn.Host.Unload();

            Assert.DoesNotContain("1234", PlayerPrefs.GetString("SoftCurrency"));
            PlayerProfile read = new PlayerProfile();
            read.Initialize();
            Assert.Equal(1234, read.SoftCurrency);
        }
    }
}
