// Stand-in for the BEPUPlugin MatrixHelper (BEPUPlugin): splits scale off scene matrices.
using Microsoft.Xna.Framework;

namespace BEPUPlugin
{
    public static class MatrixHelper
    {
        /// <summary>
        /// The rotation and translation of a scale-rotation-translation matrix, without its scale.
        /// </summary>
        public static Matrix SRTMatrixToRTMatrix(Matrix m)
        {
            Vector3 scale = Vector3.Zero;
            return SRTMatrixToRTMatrix(m, ref scale);
        }

        /// <summary>
        /// As SRTMatrixToRTMatrix(m), also giving the scale that was taken off.
        /// </summary>
        public static Matrix SRTMatrixToRTMatrix(Matrix m, ref Vector3 scale)
        {
            Quaternion rotation;
            Vector3 translation;
            m.Decompose(out scale, out rotation, out translation);
            Matrix result = Matrix.CreateFromQuaternion(rotation);
            result.Translation = translation;
            return result;
        }
    }
}
