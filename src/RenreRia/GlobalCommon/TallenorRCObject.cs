/*
 * Wraps one object with a use count that starts at zero; Reference raises it, Unreference lowers
 * it but never below zero, and hasReferences reports whether any count remains.
 */
using UnityEngine;


namespace RenreRia.GlobalCommon
{
	# region class - TallenorRCObject

	//		RC: Referenc Counting
	public class TallenorRCObject<T>
	{
		public TallenorRCObject(T pObj)
		{
			mObjEnerty	= pObj;
			mRefCount	= 0;
		}


		public T ObjectEnerty
		{
			get { return mObjEnerty; }
		}

		public bool hasReferences
		{
			get { return mRefCount > 0; }
		}

		public int ReferenceCount
		{
			get { return mRefCount; }
		}


		public void	Reference()
		{
			mRefCount++;
		}

		public void	Unreference()
		{
			if (mRefCount > 0)
				mRefCount--;
		}


		private T	mObjEnerty;
		private int	mRefCount;
	}

	# endregion
}
