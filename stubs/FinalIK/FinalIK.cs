// Stand-in for Final IK (RootMotion.FinalIK): the full-body biped solver's effector weights, as data.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKEffector
    {
        public float positionWeight;
        public float rotationWeight;
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public IKEffector leftHandEffector = new IKEffector();
    }

    public class FullBodyBipedIK : Behaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }
}
