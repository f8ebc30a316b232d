// Stand-in for Unity's navigation (UnityEngine.AI): a NavMeshAgent walks in a straight line over flat ground toward its destination at its speed, each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.AI
{
    /// <summary>Moves in the horizontal plane (its height stays, as on a flat mesh) straight to the destination at
    /// speed, turning to face where it walks, and stops stoppingDistance short of it. Steps after Update each frame.</summary>
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> Agents = new();
        static NavMeshAgent() { EngineLoop.AfterUpdate += StepAll; }

        [NonSerialized] Vector3 _destination;
        [NonSerialized] bool _hasPath;
        [NonSerialized] bool _isStopped;
        [NonSerialized] Vector3 _velocity;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;

        public NavMeshAgent() { Agents.Add(this); }

        public Vector3 destination { get => _hasPath ? _destination : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            _destination = target;
            _hasPath = true;
            return true;
        }
        public bool isStopped
        {
            get => _isStopped;
            set { _isStopped = value; if (value) _velocity = Vector3.zero; }
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        static void StepAll()
        {
            Agents.RemoveAll(a => a.destroyed);
            foreach (var agent in Agents.ToArray()) if (agent.gameObject != null && agent.isActiveAndEnabled) agent.Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            _velocity = Vector3.zero;
            if (!_hasPath || _isStopped || dt <= 0f) return;
            var offset = Flat(_destination - transform.position);
            float left = offset.magnitude - stoppingDistance;
            if (left <= 1e-4f) return;
            float step = Math.Min(speed * dt, left);
            var dir = offset / offset.magnitude;
            transform.position += dir * step;
            _velocity = dir * (step / dt);
            if (updateRotation)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * dt);
        }
    }
}
