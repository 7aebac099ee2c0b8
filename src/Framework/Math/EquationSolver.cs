namespace DorreMex.Framework.Math
{
    public static class EquationSolver
    {
        #region Public methods

        /// <summary>
        /// Real roots of a x^2 + b x + c, coefficients given highest degree first, in ascending order:
        /// two, one for a double root, none when they are complex.
        /// </summary>
        public static void SolveSecondDegree(float[] coefficients, out float[] roots)
        {
            float a = coefficients[0];
            float b = coefficients[1];
            float c = coefficients[2];

            float delta = b * b - 4 * a * c;
            if (delta < 0)
            {
                roots = new float[0];
            }
            else if (delta == 0)
            {
                roots = new float[] { -b / (2 * a) };
            }
            else
            {
                float sqrtDelta = (float)System.Math.Sqrt(delta);
                float first = (-b - sqrtDelta) / (2 * a);
                float second = (-b + sqrtDelta) / (2 * a);
                roots = first < second ? new float[] { first, second } : new float[] { second, first };
            }
        }

        #endregion
    }
}
