/*
 * Combines per-body mass, centre-of-mass and inertia-tensor lists into one BodyInf holding total
 * mass, mass-weighted centre of mass and a six-component inertia tensor shifted with the
 * parallel-axis rule. The internal method shifts every tensor to the combined centre of mass. The
 * public unit-aware method scales each body by unit conversion factors and shifts to a
 * caller-given target point, and the short overload calls it with no units. Each method returns
 * false on a negative mass or negative diagonal inertia, and returns true before zeroing anything
 * when the body count is zero or less.
 */
using System.Collections.Generic;

using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>複数ボディからなる全体の質量特性を求める
	/// </summary>
	public class MultiBodyCalculation
	{
		/// <summary>全体の質量特性を格納する構造体
		/// </summary>
		public struct BodyInf
		{
			/// <summary>重心位置(質量 x 重心位置の集合体)
			/// </summary>
			public double[] position;

			/// <summary>質量
			/// </summary>
			public double mass;

			/// <summary>慣性テンソル
			/// </summary>
			public double[] Inertia;

			/// <summary>コンストラクタ
			/// </summary>
			public BodyInf(double dMass)
			{
				// Slots 0 to 2 of Inertia take the diagonal terms and slots 3 to 5 the products of
				// inertia, in the order the calculation methods fill them.
				position = new double[3];
			 	mass = dMass;
				Inertia = new double [6];
			}
		};

		/// <summary>メッシュアセンブルフェーズにおいて、全体の質量特性を求める
		/// </summary>
		internal static bool GetTotalMassInertiaForAseembledBody(List<VectorBase> lstGlobalCMPos, List<OMatrix> lstGlobalTensor, 
						   List<double> lstGlobalMass, 
						   int nNumberOfBody, ref BodyInf bodyInf)
		{
            // A default BodyInf passed by ref has null arrays, so they are allocated here before
            // any index is written.
            if (bodyInf.position == null)
            {
                bodyInf.position = new double[3];
            }
            if (bodyInf.Inertia == null)
            {
                bodyInf.Inertia = new double[6];
            }

			double temp;
			double[] GDist = new double[3];

			/* 各ボディ質量特性
			   位置 lstGlobalCMPos[]
			   慣性 lstGlobalTensor[]
			   質量 lstGlobalMass[]
			*/

			if (nNumberOfBody <=0)
			{
				// A non-positive count keeps whatever values bodyInf already held.
				return true;
			}
			for (int i=0;i<3;i++)
			{
				bodyInf.position[i]=0.0;
			}
			bodyInf.mass=0.0;
			for (int i=0;i<6;i++)
			{
				bodyInf.Inertia[i]=0.0;
			}
			/* エラー情報 */
			for (int ii=0; ii<nNumberOfBody; ii++)
			{
				// Validation runs after zeroing and before any accumulation, so a false result
				// leaves bodyInf all zero; only indices 0 and 4 and 8 of each tensor are checked.
				if (lstGlobalMass[ii] < 0)
				{
					return false;
				}
				if (lstGlobalTensor[ii].XVector.X < 0)
				{
					return false;
				}
				if (lstGlobalTensor[ii].YVector.Y < 0)
				{
					return false;
				}
				if (lstGlobalTensor[ii].ZVector.Z < 0)
				{
					return false;
				}
			}

			/* 全体の質量を求める */
			for (int ii=0;ii<nNumberOfBody;ii++)
			{
				// Each list must hold at least nNumberOfBody entries, or indexing throws.
				bodyInf.mass += lstGlobalMass[ii];
			}

			/* 全体の重心ベクトルを求める */
			for (int ii=0;ii<nNumberOfBody;ii++)
			{
				for (int jj=0;jj<3;jj++)
				{
					// Mass-weighted sum of positions, e.g. masses 1 and 3 at x=0 and x=4 give 12,
					// and dividing by total 4 puts the centre at x=3.
					bodyInf.position[jj] += lstGlobalCMPos[ii].GetArray()[jj]*lstGlobalMass[ii];
				}
			}

			// With zero total mass the position stays at the zero sum instead of dividing by zero.
			if (bodyInf.mass!=0.0)
			{
				temp=1.0/bodyInf.mass;
				for (int jj=0;jj<3;jj++)
				{
					bodyInf.position[jj] *= temp;
				}
			}

			/* 中心軸まわりの全体の慣性テンソルを求める */
			for (int ii=0;ii<nNumberOfBody;ii++)
			{
				// 1. ポジション
				for (int jj=0;jj<3;jj++)
				{
					// Distances are taken from the final combined centre, so this loop must run
					// after the division above.
					GDist[jj] = lstGlobalCMPos[ii].GetArray()[jj] - bodyInf.position[jj];
				}
				// 2. 慣性テンソル計算
				bodyInf.Inertia[ 0] += lstGlobalTensor[ii].GetArray()[0] + 
									 ( GDist[1]*GDist[1] +GDist[2]*GDist[2] )*lstGlobalMass[ii];
				// Each diagonal term adds mass times squared distance off that axis, e.g. mass 2
				// offset (1,0,0) adds 2 to slots 1 and 2 and nothing to slot 0.
				bodyInf.Inertia[ 1] += lstGlobalTensor[ii].GetArray()[4] + 
									 ( GDist[0]*GDist[0] +GDist[2]*GDist[2] )*lstGlobalMass[ii];
				bodyInf.Inertia[ 2] += lstGlobalTensor[ii].GetArray()[8] + 
									 ( GDist[0]*GDist[0] +GDist[1]*GDist[1] )*lstGlobalMass[ii];
		
				// Products of inertia subtract mass times the two offsets, e.g. mass 2 at (1,1,0)
				// lowers slot 3 by 2.
				bodyInf.Inertia[ 3] += lstGlobalTensor[ii].GetArray()[3] - GDist[0]*GDist[1]*lstGlobalMass[ii];
				bodyInf.Inertia[ 4] += lstGlobalTensor[ii].GetArray()[6] - GDist[0]*GDist[2]*lstGlobalMass[ii];
				bodyInf.Inertia[ 5] += lstGlobalTensor[ii].GetArray()[7] - GDist[1]*GDist[2]*lstGlobalMass[ii];
			}

			return true;
		}

		/// <summary>各ボディの情報から、全体の質量特性を計算する
		/// </summary>
		/// <param name="lstGlobalCMPos">各ボディの重心位置</param>
		/// <param name="lstGlobalTensor">各ボディの慣性テンソル</param>
		/// <param name="lstGlobalMass">各ボディの質量</param>
		/// <param name="lstSrcUnit">各単位系</param>
		/// <param name="lstDstUnit">各単位系</param>
		/// <param name="nNumberOfBody">ボディ数</param>
		/// <param name="bodyInf">全体の質量特性</param>
		/// <returns>成功の場合true、失敗の場合false</returns>
		public static bool GetTotalMassInertia(List<VectorBase> lstGlobalCMPos, List<OMatrix> lstGlobalTensor, 
						   List<double> lstGlobalMass, 
						   List<Unit> lstSrcUnit, List<Unit> lstDstUnit, 
						   int nNumberOfBody, VectorBase vecTargetPos, 
						   ref BodyInf bodyInf)
		{
            if (bodyInf.position == null)
            {
                bodyInf.position = new double[3];
            }
            if (bodyInf.Inertia == null)
            {
                bodyInf.Inertia = new double[6];
            }

			double dTemp;
			double dMassUnit, dPosUnit, dInertiaUnit;
			double[] GDist = new double[3];

			/* 各ボディ質量特性
			   位置 lstGlobalCMPos[]
			   慣性 lstGlobalTensor[]
			   質量 lstGlobalMass[]
			*/

			dMassUnit = dPosUnit = dInertiaUnit = 1.0;

			if (nNumberOfBody <=0)
			{
				return true;
			}
			for (int i=0;i<3;i++)
			{
				bodyInf.position[i]=0.0;
			}
			bodyInf.mass=0.0;
			for (int i=0;i<6;i++)
			{
				bodyInf.Inertia[i]=0.0;
			}
			/* エラー情報 */
			for (int ii=0; ii<nNumberOfBody; ii++)
			{
				if (lstGlobalMass[ii] < 0)
				{
					return false;
				}
				if (lstGlobalTensor[ii].XVector.X < 0)
				{
					return false;
				}
				if (lstGlobalTensor[ii].YVector.Y < 0)
				{
					return false;
				}
				if (lstGlobalTensor[ii].ZVector.Z < 0)
				{
					return false;
				}
			}

			// 単位系を考慮して全体の質量、全体慣性テンソルを求める
			/* 全体の質量を求める */
			for (int ii=0;ii<nNumberOfBody;ii++)
			{
				dMassUnit = 1.0;
				if (lstSrcUnit != null && lstDstUnit != null)
				{
					// The "M" factor from ConvertTo scales each mass; when either unit list is
					// null the factor stays 1 and masses are used as given.
					dMassUnit   = lstDstUnit[ii].ConvertTo(lstSrcUnit[ii], "M");
				}
				bodyInf.mass += lstGlobalMass[ii]*dMassUnit;
			}

			/* 全体の重心ベクトルを求める */
			for (int ii=0;ii<nNumberOfBody;ii++)
			{
				dPosUnit = 1.0;
				if (lstSrcUnit != null && lstDstUnit != null)
				{
					dPosUnit = lstDstUnit[ii].ConvertTo(lstSrcUnit[ii], "L");
					// The mass factor is fetched again because the previous loop leaves only the
					// last body's factor in dMassUnit.
					dMassUnit = lstDstUnit[ii].ConvertTo(lstSrcUnit[ii], "M");
				}
				for (int jj=0;jj<3;jj++)
				{
					bodyInf.position[jj] += lstGlobalCMPos[ii].GetArray()[jj]*dPosUnit*lstGlobalMass[ii]*dMassUnit;
				}
			}

			// The total mass here already includes the mass factors, matching the scaled weighted
			// sum.
			if (bodyInf.mass!=0.0)
			{
				dTemp=1.0/bodyInf.mass;
				for (int jj=0;jj<3;jj++)
				{
					bodyInf.position[jj] *= dTemp;
				}
			}

			/* 中心軸まわりの全体の慣性テンソルを求める */
			dInertiaUnit = 1.0;
			for (int ii=0;ii<nNumberOfBody;ii++)
			{
				dMassUnit = dPosUnit = dInertiaUnit = 1.0;
				if (lstSrcUnit != null && lstDstUnit != null)
				{
					dMassUnit   = lstDstUnit[ii].ConvertTo(lstSrcUnit[ii], "M");
					dPosUnit = lstDstUnit[ii].ConvertTo(lstSrcUnit[ii], "L");
					// Inertia scales with mass times length squared, e.g. a mass factor of 2 and a
					// length factor of 3 give 18.
					dInertiaUnit = dMassUnit*dPosUnit*dPosUnit;
				}
				// 1. ポジション
				for (int jj=0;jj<3;jj++)
				{
					// Offsets are measured from vecTargetPos rather than the combined centre, so
					// the tensor is about that point; vecTargetPos itself is not scaled by the
					// length factor.
					GDist[jj] = lstGlobalCMPos[ii].GetArray()[jj]*dPosUnit - vecTargetPos[(uint)jj];
				}
				// 2. 慣性テンソル計算
				bodyInf.Inertia[ 0] += lstGlobalTensor[ii].GetArray()[0]*dInertiaUnit + 
									 ( GDist[1]*GDist[1] +GDist[2]*GDist[2] )*lstGlobalMass[ii]*dMassUnit;
				bodyInf.Inertia[ 1] += lstGlobalTensor[ii].GetArray()[4]*dInertiaUnit + 
									 ( GDist[0]*GDist[0] +GDist[2]*GDist[2] )*lstGlobalMass[ii]*dMassUnit;
				bodyInf.Inertia[ 2] += lstGlobalTensor[ii].GetArray()[8]*dInertiaUnit + 
									 ( GDist[0]*GDist[0] +GDist[1]*GDist[1] )*lstGlobalMass[ii]*dMassUnit;
		
				bodyInf.Inertia[ 3] += lstGlobalTensor[ii].GetArray()[3]*dInertiaUnit - GDist[0]*GDist[1]*lstGlobalMass[ii]*dMassUnit;
				bodyInf.Inertia[ 4] += lstGlobalTensor[ii].GetArray()[6]*dInertiaUnit - GDist[0]*GDist[2]*lstGlobalMass[ii]*dMassUnit;
				bodyInf.Inertia[ 5] += lstGlobalTensor[ii].GetArray()[7]*dInertiaUnit - GDist[1]*GDist[2]*lstGlobalMass[ii]*dMassUnit;
			}

			return true;
		}

		/// <summary>各ボディの情報から、目標位置に対する全体の質量特性を計算する
		/// </summary>
		/// <param name="lstGlobalCMPos">各ボディの重心位置</param>
		/// <param name="lstGlobalTensor">各ボディの慣性テンソル</param>
		/// <param name="lstGlobalMass">各ボディの質量</param>
		/// <param name="nNumberOfBody">ボディ数</param>
		/// <param name="bodyInf">全体の質量特性</param>
		/// <returns>成功の場合true、失敗の場合false</returns>
		public static bool GetTotalMassInertia(List<VectorBase> lstGlobalCMPos, List<OMatrix> lstGlobalTensor, 
			List<double> lstGlobalMass, 
			int nNumberOfBody, VectorBase vecTargetPos, ref BodyInf bodyInf)
		{
			// Null unit lists keep every conversion factor at 1.
			return GetTotalMassInertia(
				lstGlobalCMPos, lstGlobalTensor, lstGlobalMass, 
				null, null,
				nNumberOfBody, vecTargetPos, ref bodyInf);
		}
	}	// public class MultiBodyCalculation
}	// namespace IXRANEX.Managed.DAFUL
