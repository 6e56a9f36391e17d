using System;
using ALNERO.Entity;
using ALNERO.Other;
using ALNERO.UI.Animated;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;
using PickableType = ALNERO.Entity.Pickable.PickableType;

namespace Example
{
    /// <summary>The prefabs served by Resources.Load, as blank placeholders.</summary>
    public static class Prefabs
    {
        /// <summary>Skin ids in the order of ShopWindow's table (and of the shop's models).</summary>
        public static readonly int[] SkinIds = { 1, 2, 5, 4, 9, 3, 10, 7, 8, 6 };

        /// <summary>Root motion of the footballers' run clip, in units a second; MoveSpeed scales it.</summary>
        const float RunSpeed = 5f;

        public static void Register()
        {
            foreach (var id in SkinIds)
                Host.RegisterPrefab("Prefabs/Entities/Player/" + id, () => PlayerPrefab(id));
            Host.RegisterPrefab("Prefabs/Entities/Enemies/BasicEnemy", () => EnemyPrefab("BasicEnemy", Enemy.EnemyType.Basic, 10, 1, 1f));
            Host.RegisterPrefab("Prefabs/Entities/Enemies/MediumEnemy", () => EnemyPrefab("MediumEnemy", Enemy.EnemyType.Medium, 25, 2, 1.2f));
            Host.RegisterPrefab("Prefabs/Entities/Enemies/StrongEnemy", () => EnemyPrefab("StrongEnemy", Enemy.EnemyType.Strong, 50, 3, 1.4f));
            Host.RegisterPrefab("Prefabs/Entities/Pickables/" + PickableType.Bonus, () => PickablePrefab(PickableType.Bonus, 5, 0.3f, true));
            Host.RegisterPrefab("Prefabs/Entities/Pickables/" + PickableType.Boots, () => PickablePrefab(PickableType.Boots, 2, 0.3f, true));
            Host.RegisterPrefab("Prefabs/Entities/Pickables/" + PickableType.Invulnerability, () => PickablePrefab(PickableType.Invulnerability, 0, 0.3f, true));
            Host.RegisterPrefab("Prefabs/Entities/Pickables/" + PickableType.Card, () => PickablePrefab(PickableType.Card, 0, 0.3f, true));
            Host.RegisterPrefab("Prefabs/Entities/Pickables/" + PickableType.PenaltyLine, () => PickablePrefab(PickableType.PenaltyLine, 0, 0.5f, false));
            Host.RegisterPrefab("Prefabs/Entities/Level/Tile", Tile);
            Host.RegisterPrefab("Prefabs/Effects/smoke", () => Add<ParticleSystem>("smoke").gameObject);
            Host.RegisterPrefab("Prefabs/Effects/aura", () => Add<ParticleSystem>("aura").gameObject);
            Host.RegisterPrefab("Prefabs/UI/floatingText", FloatingTextPrefab);
        }

        public static GameObject AdsProviderPrefab()
        {
            var go = Go("AdsProvider");
            Set(go.AddComponent<AdsProvider>(), "_admobAppID", "example-app-id",
                "_admobInterID", "example-interstitial-id", "_admobBannerID", "example-banner-id");
            return go;
        }

        static int[] StateThresholds(int maxHP)
        {
            var t = new int[Enum.GetValues(typeof(Unit.UnitState)).Length];
            for (int c = 0; c < t.Length; c++) t[c] = Math.Min(c, maxHP);
            return t;
        }

        /// <summary>Body colliders, Rigidbody, Animator, AudioSource and matching body/ragdoll bones, with the Unit's fields set.</summary>
        static T UnitBody<T>(GameObject go, int maxHP, float moveSpeed, float turnSpeed, float invulnerability, out GameObject[] bones) where T : Unit
        {
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.center = new Vector3(0, 1, 0);
            go.AddComponent<Rigidbody>();
            Host.SetRootSpeed(go.AddComponent<Animator>(), RunSpeed);
            go.AddComponent<AudioSource>();
            var unit = go.AddComponent<T>();
            bones = Bones("Body", go, false);
            unit.MoveSpeed = moveSpeed;
            unit.MaxTurnSpeed = turnSpeed;
            unit.InvulnerabilityTime = invulnerability;
            unit.Vulnerable = true;
            return Set(unit, "_maxHP", maxHP, "_stateHpValues", StateThresholds(maxHP),
                "_nonRagdollContainer", bones[0], "_ragdollContainer", Bones("Ragdoll", go, true)[0],
                "_deathSound", Clip(go.name + "_death"),
                "_footStepParticles", new[] { Add<ParticleSystem>("FootstepsLeft", go), Add<ParticleSystem>("FootstepsRight", go) },
                "_auraFX", Add<ParticleSystem>("Aura", go));
        }

        static GameObject[] Bones(string name, GameObject parent, bool ragdoll)
        {
            var root = Go(name, parent, !ragdoll);
            var hips = Go("Hips", root).At(0, 1, 0);
            var spine = Go("Spine", hips).At(0, 0.4f, 0);
            var head = Go("Head", spine).At(0, 0.5f, 0);
            if (ragdoll)
                foreach (var bone in new[] { hips, spine, head })
                {
                    bone.AddComponent<Rigidbody>();
                    bone.AddComponent<SphereCollider>().radius = 0.2f;
                }
            return new[] { root, hips, spine, head };
        }

        static GameObject PlayerPrefab(int skin)
        {
            var go = Go("Player");
            go.layer = LayerMask.NameToLayer("Player");
            var player = UnitBody<Player>(go, 3, 1f, 360f, 2f, out var bones);
            var combo = go.AddComponent<SphereCollider>();
            combo.isTrigger = true;
            combo.radius = 3f;
            player.ComboTime = 3f;

            player.Ball = Go("Ball", go).At(0, 0.2f, 0.8f);
            player.Ball.layer = go.layer;
            player.Ball.AddComponent<Animator>();
            var ballCollider = player.Ball.AddComponent<SphereCollider>();
            ballCollider.radius = 0.2f;
            ballCollider.enabled = false;
            player.Ball.AddComponent<MeshRenderer>();
            player.PlayerFollowObject = Go("FollowPoint", go).transform;

            var canvas = Ui("ComboCanvas", go).At(0, 0.05f, 0);
            canvas.AddComponent<CanvasGroup>().alpha = 0;
            canvas.AddComponent<StaticRotation>().StaticRotationEuler = new Vector3(90, 0, 0);
            var meter = Ui<Image>("ComboMeter", canvas);
            meter.fillAmount = 0;

            var mats = new[] { Mat("player" + skin) };
            var headMats = new[] { Mat("head" + skin) };
            var bodyRenderer = bones[2].AddComponent<MeshRenderer>();
            bodyRenderer.materials = mats;
            var headRenderer = bones[3].AddComponent<MeshRenderer>();
            headRenderer.materials = headMats;
            Set(player, "_playerMaterials", mats, "_transparentMaterials", new[] { Mat("player" + skin + "_transparent", 0.5f) },
                "_playerRenderer", bodyRenderer, "_playerHeadRenderer", headRenderer,
                "_headMaterials", headMats, "_transparentHeadMaterials", new[] { Mat("head" + skin + "_transparent", 0.5f) },
                "_afterDeathSound", Clip("player_after_death"), "_comboCanvas", canvas.GetComponent<CanvasGroup>(),
                "_comboDisplayer", meter);
            return go;
        }

        static GameObject EnemyPrefab(string name, Enemy.EnemyType type, int reward, int maxHP, float speed)
        {
            var go = Go(name);
            var enemy = UnitBody<Enemy>(go, maxHP, speed, 180f + 20f * (int)type, 0.5f, out _);
            enemy.TypeOfThisEnemy = type;
            enemy.Reward = reward;
            enemy.RandomSpawnPosChance = 0.7f;

            var ik = go.AddComponent<EnemyIKController>();
            ik.IKActive = true;
            ik.LeftHandHandle = Go("LeftHandHandle", go).At(-0.4f, 1.3f, 0.3f).transform;
            ik.RightHandHandle = Go("RightHandHandle", go).At(0.4f, 1.3f, 0.3f).transform;

            var lod = Add<LODSwitcher>("LOD", go);
            var levels = new GameObject[3];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = Go("LOD" + i, lod.gameObject, i == 0);
                levels[i].AddComponent<MeshRenderer>();
            }
            Set(lod, "_levels", levels, "_minScreenRelativeHeights", new[] { 0.1f, 0.05f, 0.01f });
            enemy.LODSwitchers = new[] { lod };
            return go;
        }

        static GameObject PickablePrefab(PickableType type, int value, float randomSpawnChance, bool despawnAfterPickedUp)
        {
            var go = Go(type.ToString());
            var trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.75f;
            trigger.center = new Vector3(0, 1, 0);
            go.AddComponent<MeshRenderer>();
            go.AddComponent<AudioSource>();
            var pickable = go.AddComponent<Pickable>();
            pickable.Type = type;
            pickable.Value = value;
            pickable.DisposeDistance = 25f;
            pickable.RandomSpawnPosChance = randomSpawnChance;
            pickable.DespawnAfterPickedUp = despawnAfterPickedUp;
            Set(pickable, "_pickedUpEffect", Add<ParticleSystem>("PickedUpEffect", go), "_aura", Add<ParticleSystem>("Aura", go),
                "_pickedUpSound", Clip(type + "_picked_up"));
            return go;
        }

        static GameObject Tile()
        {
            var go = Go("Tile");
            go.transform.localScale = new Vector3(10, 1, 10);
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject FloatingTextPrefab()
        {
            var go = Ui("floatingText", null);
            var text = go.AddComponent<Text>();
            Set(go.AddComponent<FloatingText>(), "_text", text);
            return go;
        }
    }
}
