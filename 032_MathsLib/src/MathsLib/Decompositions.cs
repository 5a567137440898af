namespace MathsLib
{
    // The constructors and factor properties of the decomposition wrappers declared in
    // MathsFSharp1.cs and Adapters/mathsfsharp.cs.
    public partial class RealSingularValueDecomposition
    {
        internal RealSingularValueDecomposition(Svd svd)
        {
            this.svd = svd;
        }

        /// <summary>U of M = U W Vᵀ.</summary>
        public RealMatrix LeftSingularVectors => new RealMatrix(this.svd.leftSingularVectors);

        /// <summary>W of M = U W Vᵀ: the singular values on the diagonal.</summary>
        public RealMatrix SingularValues => new RealMatrix(this.svd.singularValues);

        /// <summary>V of M = U W Vᵀ (the decomposition holds Vᵀ).</summary>
        public RealMatrix RightSingularVectors => new RealMatrix(this.svd.rightSingularVectors).Transpose;
    }

    public partial class RealQRDecomposition
    {
        internal RealQRDecomposition(QrFactors factors)
        {
            this.orthogonalFactor = new RealMatrix(factors.orthogonalMatrix);
            this.upperFactor = new RealMatrix(factors.upperTriangularMatrix);
        }
    }

    public partial class RealEigenDecomposition
    {
        internal RealEigenDecomposition(EigenDecomposition evd)
        {
            this.evd = evd;
        }

        public EigenValues Eigenvalues => this.evd.eigenvalues;

        /// <summary>The eigenvectors as the columns of a matrix, in the order of Eigenvalues.</summary>
        public RealMatrix Eigenvectors => new RealMatrix(this.evd.eigenvectors);
    }
}
