// Stand-in for Unity's 2D physics (not Unity's code), written from what the game's scripts call:
// a raycast against polygon colliders and a simple step for a wheeled body on a ground line,
// for falling bodies, and for the contacts they make. It is no general physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>Degrees per second.</summary>
        public float angularVelocity;
        public Vector2 centerOfMass;
        public bool isKinematic;
        internal bool grounded;
        internal Vector2 along = new Vector2(1, 0);

        /// <summary>Turns the body for one physics step; its inertia is taken as 1.</summary>
        public void AddTorque(float torque) => angularVelocity += torque * Time.fixedDeltaTime / Mathf.Deg2Rad;
    }

    public struct JointMotor2D
    {
        /// <summary>Degrees per second; negative turns a wheel toward +x.</summary>
        public float motorSpeed;
    }

    public class WheelJoint2D : Behaviour
    {
        JointMotor2D jointMotor;
        public bool useMotor;
        public Rigidbody2D connectedBody;

        /// <summary>Setting it turns the motor on.</summary>
        public JointMotor2D motor
        {
            get => jointMotor;
            set { jointMotor = value; useMotor = true; }
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        internal Vector2 center => transform.position + transform.rotation * offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] path = new Vector2[0], world;
        Vector3 worldAt;
        internal float left, right;

        public Vector2[] points => path;

        public void SetPath(int index, Vector2[] points) => (path, world) = (points, null);

        /// <summary>The path in world space, worked out again when the object has moved.</summary>
        internal Vector2[] World()
        {
            Vector3 at = transform.position;
            if (world != null && at.x == worldAt.x && at.y == worldAt.y) return world;
            world = path.Select(p => (Vector2)(at + transform.rotation * p)).ToArray();
            (worldAt, left, right) = (at, world.Min(p => p.x), world.Max(p => p.x));
            return world;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public override string ToString() => value.ToString();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
    }

    public static class Physics2D
    {
        static readonly Vector2 earth = new Vector2(0, -9.81f);
        public static Vector2 gravity = earth;
        static readonly HashSet<(Rigidbody2D, Collider2D)> contacts = new HashSet<(Rigidbody2D, Collider2D)>();
        const float rolling = 1, reach = 0.05f, tip = 3;

        internal static void Reset()
        {
            gravity = earth;
            contacts.Clear();
        }

        /// <summary>The nearest crossing of the ray with the paths of the polygon colliders on the mask's layers.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            Vector2 d = direction * (1 / direction.magnitude);
            float from = Math.Min(origin.x, origin.x + d.x * distance), to = Math.Max(origin.x, origin.x + d.x * distance);
            foreach (PolygonCollider2D polygon in Engine.Active<PolygonCollider2D>().Where(p => p.enabled && (layerMask & 1 << p.gameObject.layer) != 0))
            {
                Vector2[] points = polygon.World();
                if (polygon.right < from || polygon.left > to) continue;
                for (int i = 0; i < points.Length; i++)
                {
                    Vector2 a = points[i], edge = points[(i + 1) % points.Length] - a, w = a - origin;
                    float across = Cross(d, edge);
                    if (Math.Abs(across) < 1e-6f) continue;
                    float t = Cross(w, edge) / across, s = Cross(w, d) / across;
                    if (t < 0 || t > distance || s < 0 || s > 1 || (hit.collider != null && t >= hit.distance)) continue;
                    Vector2 normal = new Vector2(-edge.y, edge.x) * (1 / edge.magnitude);
                    if (Vector2.Dot(normal, d) > 0) normal = normal * -1;
                    hit = new RaycastHit2D { collider = polygon, point = origin + d * t, normal = normal, distance = t };
                }
            }
            return hit;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>The ground's height at x, from above; NaN where there is none.</summary>
        static float Ground(float x)
        {
            RaycastHit2D hit = Raycast(new Vector2(x, 1000), Vector2.down, 2000, ~0);
            return hit.collider != null ? hit.point.y : float.NaN;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<WheelJoint2D> joints = Engine.Active<WheelJoint2D>().ToList();
            foreach (Rigidbody2D body in Engine.Active<Rigidbody2D>().ToArray())
            {
                if (body.isKinematic || joints.Any(j => j.connectedBody == body)) continue;
                body.velocity = body.velocity + gravity * dt;
                WheelJoint2D[] own = body.gameObject.GetComponents<WheelJoint2D>();
                if (own.Length < 2)
                {
                    Fall(body, dt);
                    continue;
                }
                Drive(body, own, dt);
                Touch(body);
            }
        }

        static void Fall(Rigidbody2D body, float dt)
        {
            Vector3 position = body.transform.position + (Vector3)(body.velocity * dt);
            float ground = Ground(position.x);
            if (position.y < ground)
            {
                position.y = ground;
                body.velocity = Vector2.zero;
            }
            body.transform.position = position;
        }

        /// <summary>
        /// On the ground the body runs along it: at the wheels' rim speed while the motor is on, else
        /// rolling on under gravity and slowing. Off it, it flies and turns, and lands where its
        /// wheels reach the ground, tilted with the slope between them. On one wheel it tips over;
        /// a steep rise stops it; turned over, it lands on its roof.
        /// </summary>
        static void Drive(Rigidbody2D body, WheelJoint2D[] joints, float dt)
        {
            Transform car = body.transform;
            Rigidbody2D[] wheels = { joints[0].connectedBody, joints[1].connectedBody };
            float radius = wheels[0].GetComponent<CircleCollider2D>().radius;
            if (body.grounded)
            {
                float speed = Vector2.Dot(body.velocity, body.along);
                if (joints[0].useMotor) speed = -joints[0].motor.motorSpeed * Mathf.Deg2Rad * radius;
                else speed -= Math.Sign(speed) * Math.Min(Math.Abs(speed), rolling * dt);
                body.velocity = body.along * speed;
            }
            else car.rotation = car.rotation * Quaternion.Euler(0, 0, body.angularVelocity * dt);
            car.position = car.position + (Vector3)(body.velocity * dt);

            // The ground line under the wheels, from left to right, and its upward normal.
            Vector2 left = Vector2.zero, along = Vector2.zero, normal = Vector2.zero;
            void Line()
            {
                float leftX = Math.Min(wheels[0].transform.position.x, wheels[1].transform.position.x);
                float rightX = Math.Max(wheels[0].transform.position.x, wheels[1].transform.position.x);
                left = new Vector2(leftX, Ground(leftX));
                Vector2 slope = new Vector2(rightX, Ground(rightX)) - left;
                along = slope * (1 / slope.magnitude);
                normal = new Vector2(-along.y, along.x);
            }
            Line();
            // A line steeper than 60 degrees that rises ahead is a wall: the car stops against it.
            if (Math.Abs(along.y) > 0.87f && along.y > 0 == body.velocity.x > 0)
            {
                car.position = car.position - new Vector3(body.velocity.x * dt, 0);
                body.velocity = Vector2.zero;
                Line();
            }
            // How far each wheel stands off the line.
            float[] Gaps() => wheels.Select(w => Vector2.Dot(w.transform.position - (Vector3)left, normal) - radius).ToArray();
            float[] gaps = Gaps();

            // Only a car facing along the ground lands on its wheels; one turned over lands on its roof and stops.
            bool upright = Vector2.Dot(car.rotation * new Vector3(1, 0, 0), along) > 0;
            body.grounded = upright && gaps.Max() <= reach;
            if (body.grounded)
            {
                car.rotation = Quaternion.Euler(0, 0, Degrees(along));
                car.position = car.position - (Vector3)(normal * Gaps().Min());
                body.velocity = along * Vector2.Dot(body.velocity, along);
                body.angularVelocity = 0;
                body.along = along;
            }
            else if (upright && gaps.Min() <= reach)
            {
                // On one wheel, as over an edge or landing, the car tips about that wheel toward the line.
                Transform on = wheels[gaps[0] <= gaps[1] ? 0 : 1].transform;
                Vector3 pivot = on.position;
                float angle = car.rotation.zAngle, turn = Degrees(along) - angle;
                car.rotation = Quaternion.Euler(0, 0, angle + Mathf.Clamp((turn % 360 + 540) % 360 - 180, -tip, tip));
                car.position = car.position + (pivot - on.position) - (Vector3)(normal * Math.Min(0, gaps.Min()));
                body.velocity = new Vector2(body.velocity.x, Math.Max(body.velocity.y, 0));
                body.angularVelocity = 0;
            }
            else if (!upright)
            {
                float roof = Ground(car.position.x) + radius;
                if (car.position.y < roof)
                {
                    car.position = new Vector3(car.position.x, roof, car.position.z);
                    body.velocity = Vector2.zero;
                }
            }
            foreach (Rigidbody2D wheel in wheels)
            {
                if (joints[0].useMotor) wheel.angularVelocity = joints[0].motor.motorSpeed;
                else if (body.grounded) wheel.angularVelocity = -Vector2.Dot(body.velocity, along) / radius / Mathf.Deg2Rad;
            }
        }

        static float Degrees(Vector2 direction) => (float)(Math.Atan2(direction.y, direction.x) * 180 / Math.PI);

        /// <summary>Sends OnCollisionEnter2D, or OnTriggerEnter2D, once to each collider that the body's own colliders reach.</summary>
        static void Touch(Rigidbody2D body)
        {
            Collider2D[] own = Engine.Hierarchy(body.transform).SelectMany(t => t.gameObject.GetComponents<Collider2D>()).Where(c => c.enabled).ToArray();
            foreach (Collider2D other in Engine.Active<Collider2D>().Where(c => c.enabled && !(c is PolygonCollider2D) && !c.transform.IsChildOf(body.transform)).ToArray())
            {
                if (!own.Any(c => Reaches(c, other))) contacts.Remove((body, other));
                else if (contacts.Add((body, other))) Engine.SendTo(other.gameObject, other.isTrigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
            }
        }

        /// <summary>Circles and upright boxes: whether the two shapes meet.</summary>
        static bool Reaches(Collider2D a, Collider2D b)
        {
            Vector2 apart = a.center - b.center, half = Half(a) + Half(b);
            float dx = Math.Max(0, Math.Abs(apart.x) - half.x), dy = Math.Max(0, Math.Abs(apart.y) - half.y);
            return dx * dx + dy * dy <= (Radius(a) + Radius(b)) * (Radius(a) + Radius(b));
        }

        static Vector2 Half(Collider2D c) => c is BoxCollider2D box ? box.size * 0.5f : Vector2.zero;
        static float Radius(Collider2D c) => c is CircleCollider2D circle ? circle.radius : 0;
    }
}
