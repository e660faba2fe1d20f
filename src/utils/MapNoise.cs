/*
 * Turns a map seed and a hex cell's row and column into a tile index from 0 to mag minus 1, using
 * Unity Perlin noise. Random and Random3 warp the sample point twice through the shared static
 * vectors q and r, then blend the result with a plain sample. Random2 takes one plain sample.
 * CenterSeed steps upward from a seed until MapValues reports the start tile type.
 */
using UnityEngine;
using meldenex.data;
using meldenex.assets.values;

namespace meldenex.utils    
{
    public class MapNoise
    {
        /// <summary>
        /// Frequencies for the warped and plain samples in Random. weight is the warped sample's
        /// share of the blend, and the plain sample gets the rest.
        /// </summary>
        private static float dScale = 0.005f;
        private static float pScale = 0.005f;
        private static float weight = 0.8f;
        /// <summary>
        /// Scratch vectors shared by Random and Random3 and overwritten on every call, so their
        /// values mean something only inside a single call.
        /// </summary>
        private static Vector2 q = new Vector2();
        private static Vector2 r = new Vector2();

        public MapNoise()
        {

        }

        /// <summary>
        /// Tests seeds in increasing order. The increment runs after each test, so the returned
        /// value is one past the seed whose area tile type matched.
        /// </summary>
        public static int CenterSeed(int startingSeed, MapValues mapValues)
        {
            TileType type = mapValues.startTileType;
            TileType compare;
            do
            {
                compare = mapValues.RandomAreaTileType(startingSeed, 0, 0);
                startingSeed++;
            }
            while (compare != type);

            return startingSeed;
        }


        public static int Random(int mapSeed, int row, int col, int mag)
        {
            // Adding the seed to both coordinates shifts the sample point diagonally, so different
            // seeds read different regions of the same noise field.
            float fCol = mapSeed + col;
            float fRow = mapSeed + row;

            q.Set(
                Mathf.PerlinNoise(fCol * dScale + 1.9f, fRow * dScale + 4.1f),
                Mathf.PerlinNoise(fCol * dScale + 5.2f, fRow * dScale + 1.3f)
            );

            r.Set(
                Mathf.PerlinNoise(fCol * dScale + 2.3f + 4.0f * q.x + 1.7f, fRow * dScale + 4.0f * q.y + 9.2f),
                Mathf.PerlinNoise(fCol * dScale + 3.7f + 4.0f * q.x + 8.3f, fRow * dScale + 4.0f * q.y + 2.8f)
            );

            float noise = Mathf.PerlinNoise(fCol * dScale + 4 * r.x, fRow * dScale + 4 * r.y) * weight;

            noise += Mathf.PerlinNoise(fCol * pScale, fRow * pScale) * (1f - weight);

            // Perlin output can stray slightly outside 0..1, which is why the result is clamped.
            // For example, noise 0.62 with mag 4 gives 2, and noise 1.01 gives 4, which is clamped
            // to 3.
            int index = (int)(noise * mag);

            return Mathf.Clamp(index, 0, mag - 1);
        }

        public static int Random2(int mapSeed, int row, int col, int mag)
        {
            float fCol = mapSeed + col;
            float fRow = mapSeed + row;

            // A single unwarped sample at a much higher frequency than Random's, so values change
            // over fewer cells.
            int index = (int)(Mathf.PerlinNoise(fCol * 0.079f, fRow * 0.079f) * mag);

            return Mathf.Clamp(index, 0, mag - 1);
        }


        private static float dScale2 = 0.06f;
        private static float pScale2 = 0.07f;
        private static float weight2 = 0.5f;
        public static int Random3(int mapSeed, int row, int col, int mag)
        {
            float fCol = mapSeed + col;
            float fRow = mapSeed + row;

            q.Set(
                Mathf.PerlinNoise(fCol * dScale2 + 1.9f, fRow * dScale2 + 4.1f),
                Mathf.PerlinNoise(fCol * dScale2 + 5.2f, fRow * dScale2 + 1.3f)
            );
            r.Set(
                Mathf.PerlinNoise(fCol * dScale2 + 2.3f + 4.0f * q.x + 1.7f, fRow * dScale2 + 4.0f * q.y + 9.2f),
                Mathf.PerlinNoise(fCol * dScale2 + 3.7f + 4.0f * q.x + 8.3f, fRow * dScale2 + 4.0f * q.y + 2.8f)
            );

            // The warp strength here is 64 rather than Random's 4, and the plain sample gets half
            // the weight.
            float noise = Mathf.PerlinNoise(fCol * dScale2 + 64 * r.x, fRow * dScale2 + 64 * r.y) * weight2;

            noise += Mathf.PerlinNoise(fCol * pScale2, fRow * pScale2) * (1f - weight2);

            int index = (int)(noise * mag);

            return Mathf.Clamp(index, 0, mag - 1);
        }   
    }
}
