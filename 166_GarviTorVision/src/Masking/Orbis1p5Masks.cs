/*
 * Supplies polygon masks as lists of vertices for Orbis 1.5 images, chosen by mask name, image
 * type and a fine-or-coarse request. Each private property builds a new VertexSet named after its
 * mask ID. The public GetMask method matches the name case-insensitively, sends Thermal images to
 * the high-resolution sets and Low_LUX or Standard images to the standard-resolution sets, and
 * reports the result through two out parameters. A successful call can still carry a warning
 * message when the requested coarse mask does not exist and a fine one is returned instead.
 */
using System.Collections.Generic;
using GarviTor.Vision.Calibration;
using GarviTor.Connect.Viewer;

namespace GarviTor.Vision.Masking
{
    /// <summary>
    /// Container class storing mask vertices for Orbis 1.5 images.
    /// </summary>
    public static class Orbis1p5Masks
    {
        /// <summary>
        /// Each ID is both the Name stamped on the returned VertexSet and the key GetMask compares
        /// against, with case ignored, so "handheld" and "HANDHELD" both select these masks.
        /// </summary>
        private const string s_HandheldMaskId = "Handheld";
        private const string s_MonopodMaskId = "Monopod";
        private const string s_BackpackMaskId = "Backpack";

        #region Handheld

        /// <summary>
        /// Standard Resolution Fine Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_HandheldStandardResFine
        {
            // A new VertexSet and list are built on every read, so a caller that edits the
            // returned vertices does not change what the next caller gets.
            get
            {
                // The points trace a curve from left to right, and the last two vertices close it
                // along Y = 3841 back to X = -1, so the enclosed region is the area between the
                // curve and that bottom edge.
                var maskPoints = new VertexSet
                {
                    Name = s_HandheldMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex { X = -1, Y = 3427 },
                        new Vertex { X = 191, Y = 3408 },
                        new Vertex { X = 425, Y = 3322 },
                        new Vertex { X = 660, Y = 3198 },
                        new Vertex { X = 818, Y = 3005 },
                        new Vertex { X = 1000, Y = 2716 },
                        new Vertex { X = 1100, Y = 2564 },
                        new Vertex { X = 1215, Y = 2407 },
                        new Vertex { X = 1283, Y = 2202 },
                        new Vertex { X = 1323, Y = 2004 },
                        new Vertex { X = 1360, Y = 1806 },
                        new Vertex { X = 1437, Y = 1621 },
                        new Vertex { X = 1575, Y = 1476 },
                        new Vertex { X = 1757, Y = 1390 },
                        new Vertex { X = 1957, Y = 1375 },
                        new Vertex { X = 2149, Y = 1433 },
                        new Vertex { X = 2307, Y = 1555 },
                        new Vertex { X = 2411, Y = 1727 },
                        new Vertex { X = 2446, Y = 1924 },
                        new Vertex { X = 2448, Y = 2126 },
                        new Vertex { X = 2458, Y = 2327 },
                        new Vertex { X = 2506, Y = 2739 },
                        new Vertex { X = 2607, Y = 2980 },
                        new Vertex { X = 2748, Y = 3182 },
                        new Vertex { X = 2899, Y = 3329 },
                        new Vertex { X = 3091, Y = 3457 },
                        new Vertex { X = 3298, Y = 3545 },
                        new Vertex { X = 3452, Y = 3583 },
                        new Vertex { X = 3753, Y = 3609 },
                        new Vertex { X = 3945, Y = 3623 },
                        new Vertex { X = 4178, Y = 3637 },
                        new Vertex { X = 4451, Y = 3649 },
                        new Vertex { X = 4681, Y = 3656 },
                        new Vertex { X = 4862, Y = 3659 },
                        new Vertex { X = 5079, Y = 3660 },
                        new Vertex { X = 5286, Y = 3658 },
                        new Vertex { X = 5488, Y = 3653 },
                        new Vertex { X = 5687, Y = 3647 },
                        new Vertex { X = 5904, Y = 3637 },
                        new Vertex { X = 6111, Y = 3624 },
                        new Vertex { X = 6323, Y = 3609 },
                        new Vertex { X = 6497, Y = 3595 },
                        new Vertex { X = 6677, Y = 3577 },
                        new Vertex { X = 6893, Y = 3554 },
                        new Vertex { X = 7051, Y = 3536 },
                        new Vertex { X = 7224, Y = 3513 },
                        new Vertex { X = 7383, Y = 3491 },
                        new Vertex { X = 7548, Y = 3466 },
                        new Vertex { X = 7681, Y = 3445 },
                        new Vertex { X = 7681, Y = 3841 },
                        new Vertex { X = -1, Y = 3841 }
                    }
                };

                // GetMask returns this set for Standard or Low_LUX images only when isFine is
                // true; false or null selects the coarse set instead.
                return maskPoints;
            }
        }

        /// <summary>
        /// Standard Resolution Coarse Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_HandheldStandardResCoarse
        {
            // Like the other getters, this allocates a fresh set per access, so the reference
            // GetMask hands out is not shared between calls.
            get
            {
                // The run from (1283, 2202) to (2458, 2327) is the same as in the fine handheld
                // set; the coarse outline replaces the fine curve on either side with fewer,
                // wider-spaced points and closes along the same bottom edge at Y = 3841.
                var vertexSet = new VertexSet
                {
                    Name = s_HandheldMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex { X = -1, Y = 2294 },
                        new Vertex { X = 710, Y = 2250 },
                        new Vertex { X = 1283, Y = 2202 },
                        new Vertex { X = 1323, Y = 2004 },
                        new Vertex { X = 1360, Y = 1806 },
                        new Vertex { X = 1437, Y = 1621 },
                        new Vertex { X = 1575, Y = 1476 },
                        new Vertex { X = 1757, Y = 1390 },
                        new Vertex { X = 1957, Y = 1375 },
                        new Vertex { X = 2149, Y = 1433 },
                        new Vertex { X = 2307, Y = 1555 },
                        new Vertex { X = 2411, Y = 1727 },
                        new Vertex { X = 2446, Y = 1924 },
                        new Vertex { X = 2448, Y = 2126 },
                        new Vertex { X = 2458, Y = 2327 },
                        new Vertex { X = 2585, Y = 2378 },
                        new Vertex { X = 2798, Y = 2399 },
                        new Vertex { X = 3186, Y = 2412 },
                        new Vertex { X = 3701, Y = 2387 },
                        new Vertex { X = 4268, Y = 2221 },
                        new Vertex { X = 4856, Y = 1688 },
                        new Vertex { X = 5359, Y = 1650 },
                        new Vertex { X = 6630, Y = 1890 },
                        new Vertex { X = 7681, Y = 2245 },
                        new Vertex { X = 7681, Y = 3841 },
                        new Vertex { X = -1, Y = 3841 }
                    }
                };
                // GetMask falls back to this set for Standard or Low_LUX images whenever isFine is
                // false or null.
                return vertexSet;
            }
        }

        /// <summary>
        /// High Resolution Fine Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_HandheldHighResFine
        {
            // No coarse high-resolution handheld set exists, so GetMask returns this one for every
            // Thermal request and adds a warning if coarse was asked for.
            get
            {
                // The coordinates span X from -1 to 11905 and Y up to 5953, a larger range than
                // the standard-resolution sets, which end at 7681 and 3841.
                var vertexSet = new VertexSet
                {
                    Name = s_HandheldMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex { X = -1, Y = 4567 },
                        new Vertex { X = 400, Y = 4623 },
                        new Vertex { X = 711, Y = 4601 },
                        new Vertex { X = 1014, Y = 4522 },
                        new Vertex { X = 1296, Y = 4390 },
                        new Vertex { X = 1550, Y = 4208 },
                        new Vertex { X = 1766, Y = 3983 },
                        new Vertex { X = 1928, Y = 3719 },
                        new Vertex { X = 1990, Y = 3412 },
                        new Vertex { X = 2051, Y = 3106 },
                        new Vertex { X = 2108, Y = 2799 },
                        new Vertex { X = 2228, Y = 2512 },
                        new Vertex { X = 2442, Y = 2287 },
                        new Vertex { X = 2723, Y = 2154 },
                        new Vertex { X = 3033, Y = 2130 },
                        new Vertex { X = 3331, Y = 2220 },
                        new Vertex { X = 3577, Y = 2410 },
                        new Vertex { X = 3738, Y = 2676 },
                        new Vertex { X = 3792, Y = 2982 },
                        new Vertex { X = 3795, Y = 3294 },
                        new Vertex { X = 3811, Y = 3606 },
                        new Vertex { X = 3818, Y = 3918 },
                        new Vertex { X = 3858, Y = 4227 },
                        new Vertex { X = 4002, Y = 4503 },
                        new Vertex { X = 4232, Y = 4712 },
                        new Vertex { X = 4519, Y = 4830 },
                        new Vertex { X = 4828, Y = 4878 },
                        new Vertex { X = 5139, Y = 4915 },
                        new Vertex { X = 5450, Y = 4943 },
                        new Vertex { X = 5762, Y = 4961 },
                        new Vertex { X = 6075, Y = 4969 },
                        new Vertex { X = 6387, Y = 4968 },
                        new Vertex { X = 6700, Y = 4956 },
                        new Vertex { X = 7011, Y = 4935 },
                        new Vertex { X = 7323, Y = 4905 },
                        new Vertex { X = 7633, Y = 4864 },
                        new Vertex { X = 7941, Y = 4814 },
                        new Vertex { X = 8248, Y = 4755 },
                        new Vertex { X = 8332, Y = 4535 },
                        new Vertex { X = 8382, Y = 4228 },
                        new Vertex { X = 8539, Y = 3959 },
                        new Vertex { X = 8782, Y = 3765 },
                        new Vertex { X = 9078, Y = 3671 },
                        new Vertex { X = 9388, Y = 3690 },
                        new Vertex { X = 9671, Y = 3818 },
                        new Vertex { X = 9889, Y = 4040 },
                        new Vertex { X = 10013, Y = 4325 },
                        new Vertex { X = 10028, Y = 4634 },
                        new Vertex { X = 11905, Y = 4641 },
                        new Vertex { X = 11905, Y = 5953 },
                        new Vertex { X = -1, Y = 5953 }
                    }
                };

                // The same vertex list appears in the monopod high-resolution set; only the Name
                // differs.
                return vertexSet;
            }
        }
        #endregion

        #region Monopod

        /// <summary>
        /// Standard Resolution Fine Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_MonopodStandardResFine
        {
            // Read by GetMask for monopod Standard or Low_LUX images when isFine is true.
            get
            {
                // The vertices match the fine handheld set except for one extra point at (2463,
                // 2528) between (2458, 2327) and (2506, 2739).
                var vertexSet = new VertexSet
                {
                    Name = s_MonopodMaskId,
                    Vertices = new List<Vertex>
                {
                new Vertex { X= -1,Y= 3427 },
                new Vertex { X= 191,Y= 3408 },
                new Vertex { X= 425,Y= 3322 },
                new Vertex { X= 660,Y= 3198 },
                new Vertex { X= 818,Y= 3005 },
                new Vertex { X= 1000,Y= 2716 },
                new Vertex { X= 1100,Y= 2564 },
                new Vertex { X= 1215,Y= 2407 },
                new Vertex { X= 1283,Y= 2202 },
                new Vertex { X= 1323,Y= 2004 },
                new Vertex { X= 1360,Y= 1806 },
                new Vertex { X= 1437,Y= 1621 },
                new Vertex { X= 1575,Y= 1476 },
                new Vertex { X= 1757,Y= 1390 },
                new Vertex { X= 1957,Y= 1375 },
                new Vertex { X= 2149,Y= 1433 },
                new Vertex { X= 2307,Y= 1555 },
                new Vertex { X= 2411,Y= 1727 },
                new Vertex { X= 2446,Y= 1924 },
                new Vertex { X= 2448,Y= 2126 },
                new Vertex { X= 2458,Y= 2327 },
                new Vertex { X= 2463,Y= 2528 },
                new Vertex { X= 2506,Y= 2739 },
                new Vertex { X= 2607,Y= 2980 },
                new Vertex { X= 2748,Y= 3182 },
                new Vertex { X= 2899,Y= 3329 },
                new Vertex { X= 3091,Y= 3457 },
                new Vertex { X= 3298,Y= 3545 },
                new Vertex { X= 3452,Y= 3583 },
                new Vertex { X= 3753,Y= 3609 },
                new Vertex { X= 3945,Y= 3623 },
                new Vertex { X= 4178,Y= 3637 },
                new Vertex { X= 4451,Y= 3649 },
                new Vertex { X= 4681,Y= 3656 },
                new Vertex { X= 4862,Y= 3659 },
                new Vertex { X= 5079,Y= 3660 },
                new Vertex { X= 5286,Y= 3658 },
                new Vertex { X= 5488,Y= 3653 },
                new Vertex { X= 5687,Y= 3647 },
                new Vertex { X= 5904,Y= 3637 },
                new Vertex { X= 6111,Y= 3624 },
                new Vertex { X= 6323,Y= 3609 },
                new Vertex { X= 6497,Y= 3595 },
                new Vertex { X= 6677,Y= 3577 },
                new Vertex { X= 6893,Y= 3554 },
                new Vertex { X= 7051,Y= 3536 },
                new Vertex { X= 7224,Y= 3513 },
                new Vertex { X= 7383,Y= 3491 },
                new Vertex { X= 7548,Y= 3466 },
                new Vertex { X= 7681,Y= 3445 },
                new Vertex { X= 7681,Y= 3841 },
                new Vertex { X= -1,Y= 3841 }
                }
                };

                // Returning a new instance keeps this set separate from the handheld one even
                // though their points nearly coincide.
                return vertexSet;
            }
        }

        /// <summary>
        /// Standard Resolution Coarse Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_MonopodStandardResCoarse
        {
            // GetMask chooses this set for monopod Standard or Low_LUX images when isFine is false
            // or null.
            get
            {
                // The first 22 points follow the fine monopod outline up to (2506, 2739). After
                // that a separate curve runs to (7680, 3060) before closing through (7681, 3841)
                // and (-1, 3841).
                var vertexSet = new VertexSet
                {
                    Name = s_MonopodMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex { X = -1, Y = 3000 },
                        new Vertex { X = 128, Y = 2966 },
                        new Vertex { X = 287, Y = 2923 },
                        new Vertex { X = 525, Y = 2860 },
                        new Vertex { X = 750, Y = 2800 },
                        new Vertex { X = 897, Y = 2653 },
                        new Vertex { X = 1215, Y = 2407 },
                        new Vertex { X = 1283, Y = 2202 },
                        new Vertex { X = 1323, Y = 2004 },
                        new Vertex { X = 1360, Y = 1806 },
                        new Vertex { X = 1437, Y = 1621 },
                        new Vertex { X = 1575, Y = 1476 },
                        new Vertex { X = 1757, Y = 1390 },
                        new Vertex { X = 1957, Y = 1375 },
                        new Vertex { X = 2149, Y = 1433 },
                        new Vertex { X = 2307, Y = 1555 },
                        new Vertex { X = 2411, Y = 1727 },
                        new Vertex { X = 2446, Y = 1924 },
                        new Vertex { X = 2448, Y = 2126 },
                        new Vertex { X = 2458, Y = 2327 },
                        new Vertex { X = 2463, Y = 2528 },
                        new Vertex { X = 2506, Y = 2739 },
                        new Vertex { X = 2768, Y = 2854 },
                        new Vertex { X = 2980, Y = 2972 },
                        new Vertex { X = 3187, Y = 3087 },
                        new Vertex { X = 3404, Y = 3157 },
                        new Vertex { X = 3601, Y = 3170 },
                        new Vertex { X = 3833, Y = 3186 },
                        new Vertex { X = 4050, Y = 3200 },
                        new Vertex { X = 4240, Y = 3167 },
                        new Vertex { X = 4512, Y = 3118 },
                        new Vertex { X = 4785, Y = 2970 },
                        new Vertex { X = 4979, Y = 2888 },
                        new Vertex { X = 5125, Y = 2755 },
                        new Vertex { X = 5253, Y = 2614 },
                        new Vertex { X = 5400, Y = 2500 },
                        new Vertex { X = 5610, Y = 2309 },
                        new Vertex { X = 5820, Y = 2272 },
                        new Vertex { X = 6083, Y = 2322 },
                        new Vertex { X = 6288, Y = 2355 },
                        new Vertex { X = 6578, Y = 2415 },
                        new Vertex { X = 6851, Y = 2543 },
                        new Vertex { X = 7000, Y = 2735 },
                        new Vertex { X = 7193, Y = 2935 },
                        new Vertex { X = 7449, Y = 3008 },
                        new Vertex { X = 7680, Y = 3060 },
                        new Vertex { X = 7681, Y = 3841 },
                        new Vertex { X = -1, Y = 3841 }
                    }
                };

                // As with the other coarse set, a null isFine in GetMask leads here rather than to
                // the fine outline.
                return vertexSet;
            }
        }

        /// <summary>
        /// High Resolution Fine Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_MonopodHighResFine
        {
            // Used for every monopod Thermal request. A coarse request still gets this set, with a
            // warning.
            get
            {
                // The polygon spans the same coordinate range as the handheld high-resolution set
                // and closes along Y = 5953.
                var vertexSet = new VertexSet
                {
                    Name = s_MonopodMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex { X = -1, Y = 4567 },
                        new Vertex { X = 400, Y = 4623 },
                        new Vertex { X = 711, Y = 4601 },
                        new Vertex { X = 1014, Y = 4522 },
                        new Vertex { X = 1296, Y = 4390 },
                        new Vertex { X = 1550, Y = 4208 },
                        new Vertex { X = 1766, Y = 3983 },
                        new Vertex { X = 1928, Y = 3719 },
                        new Vertex { X = 1990, Y = 3412 },
                        new Vertex { X = 2051, Y = 3106 },
                        new Vertex { X = 2108, Y = 2799 },
                        new Vertex { X = 2228, Y = 2512 },
                        new Vertex { X = 2442, Y = 2287 },
                        new Vertex { X = 2723, Y = 2154 },
                        new Vertex { X = 3033, Y = 2130 },
                        new Vertex { X = 3331, Y = 2220 },
                        new Vertex { X = 3577, Y = 2410 },
                        new Vertex { X = 3738, Y = 2676 },
                        new Vertex { X = 3792, Y = 2982 },
                        new Vertex { X = 3795, Y = 3294 },
                        new Vertex { X = 3811, Y = 3606 },
                        new Vertex { X = 3818, Y = 3918 },
                        new Vertex { X = 3858, Y = 4227 },
                        new Vertex { X = 4002, Y = 4503 },
                        new Vertex { X = 4232, Y = 4712 },
                        new Vertex { X = 4519, Y = 4830 },
                        new Vertex { X = 4828, Y = 4878 },
                        new Vertex { X = 5139, Y = 4915 },
                        new Vertex { X = 5450, Y = 4943 },
                        new Vertex { X = 5762, Y = 4961 },
                        new Vertex { X = 6075, Y = 4969 },
                        new Vertex { X = 6387, Y = 4968 },
                        new Vertex { X = 6700, Y = 4956 },
                        new Vertex { X = 7011, Y = 4935 },
                        new Vertex { X = 7323, Y = 4905 },
                        new Vertex { X = 7633, Y = 4864 },
                        new Vertex { X = 7941, Y = 4814 },
                        new Vertex { X = 8248, Y = 4755 },
                        new Vertex { X = 8332, Y = 4535 },
                        new Vertex { X = 8382, Y = 4228 },
                        new Vertex { X = 8539, Y = 3959 },
                        new Vertex { X = 8782, Y = 3765 },
                        new Vertex { X = 9078, Y = 3671 },
                        new Vertex { X = 9388, Y = 3690 },
                        new Vertex { X = 9671, Y = 3818 },
                        new Vertex { X = 9889, Y = 4040 },
                        new Vertex { X = 10013, Y = 4325 },
                        new Vertex { X = 10028, Y = 4634 },
                        new Vertex { X = 11905, Y = 4641 },
                        new Vertex { X = 11905, Y = 5953 },
                        new Vertex { X = -1, Y = 5953 }
                    }
                };

                // The Name on the result is "Monopod", which is the only thing that tells it apart
                // from the handheld high-resolution result.
                return vertexSet;
            }
        }
        #endregion

        #region Backpack
        /// <summary>
        /// High Resolution Fine Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_BackpackHighResFine
        {
            // Only fine backpack sets exist at either resolution, so GetMask warns and returns a
            // fine set whenever coarse is requested for a backpack mask.
            get
            {
                // These fractional coordinates are the standard-resolution backpack vertices
                // multiplied by 1.55. For example, 3536.5 × 1.55 = 5481.575 for the first Y, 390.5
                // × 1.55 = 605.275 for the second X, and 7680 × 1.55 = 11904 for the right edge.
                var vertexSet = new VertexSet
                {
                    Name = s_BackpackMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex { X = 0, Y = 5481.575 },
                        new Vertex { X = 605.275, Y = 5379.275 },
                        new Vertex { X = 1005.95, Y = 5140.575 },
                        new Vertex { X = 1483.35, Y = 4612.025 },
                        new Vertex { X = 1764.675, Y = 4279.55 },
                        new Vertex { X = 1807.3, Y = 3810.675 },
                        new Vertex { X = 2011.9, Y = 3350.325 },
                        new Vertex { X = 2284.7, Y = 2463.725 },
                        new Vertex { X = 2557.5, Y = 2131.25 },
                        new Vertex { X = 2966.7, Y = 2097.15 },
                        new Vertex { X = 3418.525, Y = 2259.125 },
                        new Vertex { X = 3716.9, Y = 2642.75 },
                        new Vertex { X = 3802.15, Y = 2941.125 },
                        new Vertex { X = 3708.375, Y = 3699.85 },
                        new Vertex { X = 3870.35, Y = 4023.8 },
                        new Vertex { X = 4450.05, Y = 4415.95 },
                        new Vertex { X = 4782.525, Y = 4808.1 },
                        new Vertex { X = 5038.275, Y = 5268.45 },
                        new Vertex { X = 6444.9, Y = 5276.975 },
                        new Vertex { X = 7314.45, Y = 5285.5 },
                        new Vertex { X = 10127.7, Y = 5328.125 },
                        new Vertex { X = 11338.25, Y = 5370.75 },
                        new Vertex { X = 11904, Y = 5379.275 },
                        new Vertex { X = 11904, Y = 5952 },
                        new Vertex { X = 0, Y = 5952 }
                    }
                };

                // Returned for backpack Thermal images regardless of isFine.
                return vertexSet;
            }
        }

        /// <summary>
        /// Standard Resolution Fine Mask Vertices for Orbis 1.5
        /// </summary>
        private static VertexSet m_BackpackStandardResFine
        {
            // This is the only standard-resolution backpack set, so GetMask uses it for Standard
            // and Low_LUX images whatever isFine holds.
            get
            {
                // Unlike the handheld and monopod sets, this polygon starts at X = 0 and closes
                // along Y = 3840 at X = 7680, and some coordinates are half-values such as 3536.5.
                var vertexSet = new VertexSet
                {
                    Name = s_BackpackMaskId,
                    Vertices = new List<Vertex>
                    {
                        new Vertex() { X = 0, Y = 3536.5 },
                        new Vertex() { X = 390.5, Y = 3470.5 },
                        new Vertex() { X = 649, Y = 3316.5 },
                        new Vertex() { X = 957, Y = 2975.5 },
                        new Vertex() { X = 1138.5, Y = 2761 },
                        new Vertex() { X = 1166, Y = 2458.5 },
                        new Vertex() { X = 1298, Y = 2161.5 },
                        new Vertex() { X = 1474, Y = 1589.5 },
                        new Vertex() { X = 1650, Y = 1375 },
                        new Vertex() { X = 1914, Y = 1353 },
                        new Vertex() { X = 2205.5, Y = 1457.5 },
                        new Vertex() { X = 2398, Y = 1705 },
                        new Vertex() { X = 2453, Y = 1897.5 },
                        new Vertex() { X = 2392.5, Y = 2387 },
                        new Vertex() { X = 2497, Y = 2596 },
                        new Vertex() { X = 2871, Y = 2849 },
                        new Vertex() { X = 3085.5, Y = 3102 },
                        new Vertex() { X = 3250.5, Y = 3399 },
                        new Vertex() { X = 4158, Y = 3404.5 },
                        new Vertex() { X = 4719, Y = 3410 },
                        new Vertex() { X = 6534, Y = 3437.5 },
                        new Vertex() { X = 7315, Y = 3465 },
                        new Vertex() { X = 7680, Y = 3470.5 },
                        new Vertex() { X = 7680, Y = 3840 },
                        new Vertex() { X = 0, Y = 3840 }
                    }
                };

                // A new instance per read means the scaled high-resolution set does not depend on
                // this object at runtime; the two lists are written out separately.
                return vertexSet;
            }
        }
        #endregion

        /// <summary>
        /// Returns the mask for the given mask name, image type and accuracy level for Orbis 1.5.
        /// </summary>
        /// <returns>True, if a mask vertices can be found</returns>
        public static bool GetMask(string maskName,
            ConnectImagePoseFile.ImageType imageType,
            bool? isFine,
            out VertexSet mask,
            out string errorOrWarningMessage)
        {
            // The message starts empty so that a successful call with no fallback leaves it empty.
            // Callers can then treat a non-empty message on a true result as a warning.
            errorOrWarningMessage = string.Empty;

            // The comparison ignores case under the invariant culture. A null maskName matches
            // none of the three IDs and reaches the final not-available branch.
            if (string.Equals(maskName, s_HandheldMaskId, System.StringComparison.InvariantCultureIgnoreCase))
            {
                // Thermal selects the high-resolution masks, while Low_LUX and Standard share the
                // standard-resolution ones.
                switch (imageType)
                {
                    case ConnectImagePoseFile.ImageType.Thermal:
                        // The fine set is assigned before isFine is checked, so a Thermal request
                        // always gets a mask and at most a warning.
                        mask = m_HandheldHighResFine;
                        // Only an explicit false triggers the warning. With a null isFine the fine
                        // set is returned silently, because no preference was given.
                        if (isFine.HasValue && !isFine.Value)
                        {
                            errorOrWarningMessage = $"A coarse '{maskName}' mask for a high resolution image is not available for Orbis 1.5, using a fine mask instead";
                        }

                        // Control falls to the shared return true below the switch.
                        break;
                    case ConnectImagePoseFile.ImageType.Low_LUX:
                    case ConnectImagePoseFile.ImageType.Standard:
                        // Only isFine == true picks the fine set. For example, isFine = null or
                        // false both yield the coarse handheld set, and neither produces a warning
                        // because a coarse set exists here.
                        mask = isFine.HasValue && isFine.Value ? m_HandheldStandardResFine : m_HandheldStandardResCoarse;
                        break;
                    default:
                        // Any image type other than the three handled ones ends here. mask is set
                        // to null because C# requires out parameters to be assigned before the
                        // method returns.
                        errorOrWarningMessage = "Unrecognised image type";
                        mask = null;
                        return false;
                }

                // Reached for every handled handheld image type, even when a warning was set.
                return true;
            }

            // Reached only when the name is not the handheld ID; each name branch returns, so at
            // most one branch runs.
            if (string.Equals(maskName, s_MonopodMaskId, System.StringComparison.InvariantCultureIgnoreCase))
            {
                // Same image-type split as the handheld branch, with the monopod sets in place of
                // the handheld ones.
                switch (imageType)
                {
                    case ConnectImagePoseFile.ImageType.Thermal:
                        // The monopod high-resolution fine set is returned for Thermal whether
                        // isFine is true, false or null.
                        mask = m_MonopodHighResFine;
                        // As in the handheld branch, only an explicit coarse request produces the
                        // fallback warning.
                        if (isFine.HasValue && !isFine.Value)
                        {
                            errorOrWarningMessage = $"A coarse '{maskName}' mask for a high resolution image is not available for Orbis 1.5, using a fine mask instead";
                        }

                        break;
                    case ConnectImagePoseFile.ImageType.Low_LUX:
                    case ConnectImagePoseFile.ImageType.Standard:
                        // The ternary treats null like false, so monopod Standard and Low_LUX
                        // requests without a preference get the coarse set.
                        mask = isFine.HasValue && isFine.Value ? m_MonopodStandardResFine : m_MonopodStandardResCoarse;
                        break;
                    default:
                        // Unknown image types fail with mask null even though the name matched.
                        errorOrWarningMessage = "Unrecognised image type";
                        mask = null;
                        return false;
                }

                // Success for monopod also covers the Thermal fallback case, where the message is
                // non-empty.
                return true;
            }

            // The backpack branch differs from the other two because it has no coarse set at
            // either resolution.
            if (string.Equals(maskName, s_BackpackMaskId, System.StringComparison.InvariantCultureIgnoreCase))
            {
                switch (imageType)
                {
                    case ConnectImagePoseFile.ImageType.Thermal:
                        // Thermal backpack requests always get the high-resolution fine set.
                        mask = m_BackpackHighResFine;
                        if (isFine.HasValue && !isFine.Value)
                        {
                            // This warning is set only for isFine == false; true and null return
                            // the same set with an empty message.
                            errorOrWarningMessage = $"A coarse '{maskName}' mask for a high resolution image is not available for Orbis 1.5, using a fine mask instead";
                        }

                        break;
                    case ConnectImagePoseFile.ImageType.Low_LUX:
                    case ConnectImagePoseFile.ImageType.Standard:
                        // No ternary is used here because only one standard-resolution backpack
                        // set exists.
                        mask = m_BackpackStandardResFine;
                        // Mirrors the Thermal check, but the text names standard resolution. For
                        // example, Standard with isFine = false returns the fine backpack set and
                        // a warning, while Low_LUX with isFine = null returns it with no message.
                        if (isFine.HasValue && !isFine.Value)
                        {
                            errorOrWarningMessage = $"A coarse '{maskName}' mask for a standard resolution image is not available for Orbis 1.5, using a fine mask instead";
                        }
                        break;
                    default:
                        // As in the other branches, an unhandled image type yields false with a
                        // null mask.
                        errorOrWarningMessage = "Unrecognised image type";
                        mask = null;
                        return false;
                }

                // Returned for both backpack resolutions whenever a set was assigned.
                return true;
            }

            // Reached when the name matches none of the three IDs. A null name interpolates as an
            // empty string inside the quotes.
            errorOrWarningMessage = $"Mask '{maskName}' is not available for Orbis 1.5";
            // The out mask must be assigned even on failure, so it is set to null. Callers should
            // test the return value before using it.
            mask = null;
            // False is returned only here and in the three default cases, so a true result always
            // comes with a non-null mask.
            return false;
        }
    }
}
