/*
 * Formation kinds, with -1 meaning none; Max equals the number of real formations.
 */
using UnityEngine;

public enum FormationType
{
	None	=	-1,
	Single	=	0,
  	ThreeStepBackward,            
    ThreeStepForward,
    TwoBlock,
	Max
};
