/*
 * Maps a mask name to one of three built-in polygons, each returned as a VertexSet. GetMask is the
 * only public entry point. Each polygon is a static expression-bodied property, so every
 * successful lookup builds a new VertexSet and vertex list. A caller that edits the returned mask
 * therefore cannot change what later calls get. Each set's Name is the same constant that GetMask
 * matches against, so a returned mask's Name can be passed back in to get the same polygon.
 */
using System;
using System.Collections.Generic;
using GarviTor.Vision.Calibration;

namespace GarviTor.Vision.Masking
{
    /// <summary>
    /// Containst methods  and constant strings for retrieving default VertexSets which can then be used as masks
    /// </summary>
    public static class DefaultMasks
    {
        /// <summary>
        /// Compares the name against each id in turn using invariant-culture, case-insensitive
        /// equality, so "backpack" or "HANDHELD" also match. On success errorMessage is the empty
        /// string, not null.
        /// </summary>
        public static bool GetMask(string maskName, out VertexSet mask, out string errorMessage)
        {
            if (string.Equals(maskName, s_BackpackMaskId, StringComparison.InvariantCultureIgnoreCase))
            {
                mask = m_BackpackMask;
                errorMessage = string.Empty;
                return true;
            }

            if (string.Equals(maskName, s_HandheldMaskId, StringComparison.InvariantCultureIgnoreCase))
            {
                mask = m_HandheldMask;
                errorMessage = string.Empty;
                return true;
            }

            if (string.Equals(maskName, s_MonopodMaskId, StringComparison.InvariantCultureIgnoreCase))
            {
                mask = m_MonopodMask;
                errorMessage = string.Empty;
                return true;
            }

            // Any other name ends here, including null or empty, since string.Equals with a null
            // argument is false. The message embeds the name as given, and mask is null, so
            // callers must test the return value before using it.
            errorMessage = $"Mask '{maskName}' is not available";
            mask = null;
            return false;
        }


        private const string s_BackpackMaskId = "Backpack";
        /// <summary>
        /// The first and last vertices are the same point, so this outline repeats its starting
        /// vertex; the handheld and monopod lists do not.
        /// </summary>
        private static VertexSet m_BackpackMask => new VertexSet
        {
            Name = s_BackpackMaskId,
            Vertices = new List<Vertex>
            {
                new Vertex {X = -1.5,    Y = 1921.5},
                new Vertex {X = 3850.5,  Y = 1921.5},
                new Vertex {X = 3850.5,  Y = 1270.5},
                new Vertex {X = 3849.5,  Y = 1270.5},
                new Vertex {X = 3649.5,  Y = 1270.5},
                new Vertex {X = 3499.5,  Y = 1420.5},
                new Vertex {X = 348.5,   Y = 1420.5},
                new Vertex {X = 198.5,   Y = 1270.5},
                new Vertex {X = -1.5,    Y = 1270.5},
                new Vertex {X = -1.5,    Y = 1921.5}
            }
        };

        private const string s_HandheldMaskId = "Handheld";
        private static VertexSet m_HandheldMask => new VertexSet
        {
            Name = s_HandheldMaskId,
            Vertices = new List<Vertex> 
            {
                new Vertex { X = 0,    Y = 1921    },
                new Vertex { X = 3840, Y = 1921    },
                new Vertex { X = 3840, Y = 400     },
                new Vertex { X = 3340, Y = 400     },
                new Vertex { X = 3090, Y = 1400    },
                new Vertex { X = 750,  Y = 1400    },
                new Vertex { X = 500,  Y = 400     },
                new Vertex { X = 0,    Y = 400     }
            }
        };

        private const string s_MonopodMaskId = "Monopod";
        private static VertexSet m_MonopodMask => new VertexSet
        {
            Name = s_MonopodMaskId,
            Vertices = new List<Vertex> 
            {
                new Vertex { X = 0,    Y = 1921    },
                new Vertex { X = 0,    Y = 600     },
                new Vertex { X = 250,  Y = 1000    },
                new Vertex { X = 500,  Y = 1500    },
                new Vertex { X = 1000, Y = 1600    },
                new Vertex { X = 1460, Y = 1480    },
                new Vertex { X = 1920, Y = 1400    },
                new Vertex { X = 2380, Y = 1480    },
                new Vertex { X = 2839, Y = 1600    },
                new Vertex { X = 3340, Y = 1500    },
                new Vertex { X = 3590, Y = 1000    },
                new Vertex { X = 3840, Y = 600     },
                new Vertex { X = 3840, Y = 1921    }
            }
        };
    }
}
