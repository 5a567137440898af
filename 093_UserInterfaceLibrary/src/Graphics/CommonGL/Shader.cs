/*
 * Compiles and links a GLSL program and caches the location of every active uniform by name. By
 * default the program multiplies each position by an MVP matrix and passes per-vertex colour
 * through. The constructor runs all GL work inside LockGLContext: both stages are compiled,
 * attached and linked, then detached and deleted once the program holds them. Use and SetMVPMatrix
 * take no lock and make no context current, so the caller must already have the context current.
 * Dispose deletes the program under the same lock.
 */
using OpenTK.Graphics.OpenGL4;
using OpenTK.Mathematics;
using OpenTK.WinForms;
using System;
using System.Collections.Generic;

namespace UserInterfaceLibrary.Graphics.CommonGL
{
    public class Shader : IDisposable
    {
        private bool m_DisposedValue;

        private GLControl m_GLControl;

        private int m_Handle; // program handle

        private Dictionary<string, int> m_UniformLocations;

        public DimensionType CurrentDimensionType { get; private set; }


        #region Default Shader Programs and Data

        /// <summary>
        /// These match the layout locations in the default vertex shader and the attribute indices
        /// set by GraphicsFunctions.CreateBuffers.
        /// </summary>
        public const int VertexAttributeLocation = 0;

        public const int ColourAttributeLocation = 1;


        private const string s_MVPInput = "MVP";

        /// <summary>
        /// The position is multiplied as a row vector on the left of MVP, which matches the
        /// row-major matrix uploaded with transpose set in SetMVPMatrix.
        /// </summary>
        private const string s_VertexShaderSource = @"#version 330 core

layout(location = 0) in vec3 aPosition;
layout(location = 1) in vec4 aColour;

out vec4 fragColour;

uniform mat4 MVP;

void main()
{
    gl_Position = vec4(aPosition, 1) * MVP;
    fragColour = aColour;
}
";

        private const string s_FragmentShaderSource = @"#version 330 core

out vec4 outputColour;

in vec4 fragColour;

void main()
{
    outputColour = fragColour;
}
";

        #endregion


        public Shader(GLControl gLControl) : this(gLControl, s_VertexShaderSource, s_FragmentShaderSource)
        { }


        public Shader(GLControl gLControl, string vertexShaderSource, string fragmentationShaderSource)
        {
            m_GLControl = gLControl;

            gLControl.LockGLContext(() =>
            {
                var vertexShader = CompileShader(ShaderType.VertexShader, vertexShaderSource);

                var fragmentShader = CompileShader(ShaderType.FragmentShader, fragmentationShaderSource);

                m_Handle = GL.CreateProgram();

                GL.AttachShader(m_Handle, vertexShader);
                GL.AttachShader(m_Handle, fragmentShader);

                LinkProgram(m_Handle);

                // A linked program keeps its executable, so the shader objects can be detached and
                // deleted straight away.
                GL.DetachShader(m_Handle, vertexShader);
                GL.DetachShader(m_Handle, fragmentShader);

                GL.DeleteShader(vertexShader);
                GL.DeleteShader(fragmentShader);

                GL.GetProgram(m_Handle, GetProgramParameterName.ActiveUniforms, out var numberOfUniforms);

                m_UniformLocations = new Dictionary<string, int>();

                // Only active uniforms are listed, so a uniform that is declared but unused in the
                // source is removed by the linker and gets no entry.
                for (var i = 0; i < numberOfUniforms; i++)
                {
                    //get the uniform key from the current index
                    var uniformInputKey = GL.GetActiveUniform(m_Handle, i, out _, out _);

                    //get the location of the uniform
                    var location = GL.GetUniformLocation(m_Handle, uniformInputKey);

                    //add uniform key and uniform input to the dictionary
                    m_UniformLocations.Add(uniformInputKey, location);
                }
            });
        }

        private static int CompileShader(ShaderType type, string source)
        {
            var shader = GL.CreateShader(type);

            GL.ShaderSource(shader, source);

            GL.CompileShader(shader);

            GL.GetShader(shader, ShaderParameter.CompileStatus, out var code);

            // A failed compile throws with the driver's info log, so the constructor stops before
            // creating a program.
            if (code != (int)All.True)
            {
                var infolog = GL.GetShaderInfoLog(shader);
                throw new Exception($"Error occurred whilst compiling Shader ({shader}).\n\n{infolog}");
            }

            return shader;
        }

        private static void LinkProgram(int program)
        {
            GL.LinkProgram(program);

            GL.GetProgram(program, GetProgramParameterName.LinkStatus, out var code);

            if (code != (int)All.True)
            {
                var infolog = GL.GetProgramInfoLog(program);
                throw new Exception($"Error occurred whilst linking Program ({program}).\n\n{infolog}");
            }
        }

        public void Use()
        {
            GL.UseProgram(m_Handle);
        }

        public void SetMVPMatrix(Matrix4 data, DimensionType dimension)
        {
            GL.UseProgram(m_Handle);

            // Looking up the fixed name MVP throws KeyNotFoundException for a custom shader that
            // has no active uniform of that name.
            GL.UniformMatrix4(m_UniformLocations[s_MVPInput], true, ref data);

            // Records which dimension type the uploaded matrix belongs to.
            CurrentDimensionType = dimension;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                // The delete runs inside LockGLContext, so it can happen from any thread; the
                // finalizer does not reach it.
                if (disposing)
                    m_GLControl.LockGLContext(() =>
                    {
                        GL.DeleteProgram(m_Handle);
                    });

                m_GLControl = null;

                m_DisposedValue = true;
            }
        }

        ~Shader()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
