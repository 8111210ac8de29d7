/*
 * Makes a tile shatter when something on the "Special" layer hits it hard enough. The tile builds
 * four loose pieces from vertices of its own mesh, pushes and spins each one, hides itself, and
 * reports the break to newGameControl on the main camera. SetValues, called from outside, decides
 * which report is sent: hostile, ticket with its value, or plain. Each piece is a new object with
 * its own mesh, collider, rigidbody and a destroyWhenOffCamera component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelveVan
{
    public class newBreakable : MonoBehaviour
    {
        /// <summary>
        /// Found on "Main Camera" in Start; it receives the smash reports.
        /// </summary>
        newGameControl gameControl;

        /// <summary>
        /// Source mesh whose fixed vertex and UV indices (0 to 7 and 24 to 27) outline the four
        /// pieces, so it must have at least 28 vertices.
        /// </summary>
        Mesh mesh;

        /// <summary>
        /// Set by SetValues; a hostile tile reports as hostile regardless of ticketValue.
        /// </summary>
        bool hostile;
        int ticketValue;

        MeshRenderer _meshRenderer;

        // Start is called before the first frame update
        void Start()
        {
            gameControl = GameObject.Find("Main Camera").GetComponent<newGameControl>();

            mesh = GetComponent<MeshFilter>().sharedMesh;
            _meshRenderer = GetComponent<MeshRenderer>();
        }

        /// <summary>
        /// Replaces the renderer's materials, which each piece later copies, and sets which report
        /// a break sends.
        /// </summary>
        public void SetValues(Material[] mats, bool isHostile, int tileTicketValue)
        {
            GetComponent<MeshRenderer>().materials = mats;
            hostile = isHostile;
            ticketValue = tileTicketValue;
        }

        /// <summary>
        /// Builds piece index (0 to 3) as a new mesh from six corner points picked from the source
        /// mesh plus points above and below a random crack point. The crack point is drawn per
        /// call, so the four pieces of one break each get their own.
        /// </summary>
        void CreateObject(int index, Vector3 forceNormal, float force)
        {
            // Crack point in mesh space, within ±1.2 on x and z; the points at y 0.2 and -0.2
            // above and below it give each piece thickness toward the crack.
            Vector3 center = new Vector3(Random.Range(-1.2f, 1.2f), 0f, Random.Range(-1.2f, 1.2f));
            List<Vector3> tempVert = new List<Vector3>();

            Vector3 bottomCorner = Vector3.zero; Vector3 bottomRight = Vector3.zero; Vector3 topRight = Vector3.zero;
            Vector3 topCorner = Vector3.zero; Vector3 topLeft = Vector3.zero; Vector3 bottomLeft = Vector3.zero;

            Vector2 bottomCornerUV = Vector2.zero; Vector2 bottomRightUV = Vector2.zero; Vector2 topRightUV = Vector2.zero;
            Vector2 topCornerUV = Vector2.zero; Vector2 topLeftUV = Vector2.zero; Vector2 bottomLeftUV = Vector2.zero;

            switch (index)
            {
                case 0:
                    bottomCorner = mesh.vertices[0]; bottomRight = mesh.vertices[2];
                    topRight = mesh.vertices[7]; topCorner = mesh.vertices[4];
                    topLeft = mesh.vertices[27]; bottomLeft = mesh.vertices[24];

                    bottomCornerUV = mesh.uv[0]; bottomRightUV = mesh.uv[2];
                    topRightUV = mesh.uv[7]; topCornerUV = mesh.uv[4];
                    topLeftUV = mesh.uv[27]; bottomLeftUV = mesh.uv[24];
                    break;
                case 1:
                    bottomCorner = mesh.vertices[3]; bottomRight = mesh.vertices[0];
                    topRight = mesh.vertices[4]; topCorner = mesh.vertices[6];
                    topLeft = mesh.vertices[24]; bottomLeft = mesh.vertices[26];

                    bottomCornerUV = mesh.uv[3]; bottomRightUV = mesh.uv[0];
                    topRightUV = mesh.uv[4]; topCornerUV = mesh.uv[6];
                    topLeftUV = mesh.uv[24]; bottomLeftUV = mesh.uv[26];
                    break;
                case 2:
                    bottomCorner = mesh.vertices[1]; bottomRight = mesh.vertices[3];
                    topRight = mesh.vertices[6]; topCorner = mesh.vertices[5];
                    topLeft = mesh.vertices[26]; bottomLeft = mesh.vertices[25];

                    bottomCornerUV = mesh.uv[1]; bottomRightUV = mesh.uv[3];
                    topRightUV = mesh.uv[6]; topCornerUV = mesh.uv[5];
                    topLeftUV = mesh.uv[26]; bottomLeftUV = mesh.uv[25];
                    break;
                case 3:
                    bottomCorner = mesh.vertices[2]; bottomRight = mesh.vertices[1];
                    topRight = mesh.vertices[5]; topCorner = mesh.vertices[7];
                    topLeft = mesh.vertices[25]; bottomLeft = mesh.vertices[27];

                    bottomCornerUV = mesh.uv[2]; bottomRightUV = mesh.uv[1];
                    topRightUV = mesh.uv[5]; topCornerUV = mesh.uv[7];
                    topLeftUV = mesh.uv[25]; bottomLeftUV = mesh.uv[27];
                    break;
            }

            // Vertices are duplicated per face rather than shared, so RecalculateNormals gives
            // each face its own normals and hard edges.
            tempVert.Add(bottomCorner);
            tempVert.Add(new Vector3(center.x, 0.2f, center.z));
            tempVert.Add(bottomRight);
            tempVert.Add(topRight);
            tempVert.Add(new Vector3(center.x, -0.2f, center.z));
            tempVert.Add(topCorner);

            tempVert.Add(bottomCorner);
            tempVert.Add(topRight);
            tempVert.Add(bottomRight);
            tempVert.Add(topCorner);
            tempVert.Add(new Vector3(center.x, 0.2f, center.z));
            tempVert.Add(new Vector3(center.x, -0.2f, center.z));

            tempVert.Add(bottomRight);
            tempVert.Add(topRight);
            tempVert.Add(new Vector3(center.x, 0.2f, center.z));
            tempVert.Add(new Vector3(center.x, -0.2f, center.z));
            tempVert.Add(bottomCorner);
            tempVert.Add(topCorner);

            // The last three vertices form the single triangle of submesh 1, with the crack point
            // lowered to y -0.3.
            tempVert.Add(topLeft);
            tempVert.Add(new Vector3(center.x, -0.3f, center.z));
            tempVert.Add(bottomLeft);

            // Eight triangles over vertices 0 to 17 make up submesh 0.
            int[] triangles = new int[24];
            triangles[0] = 0; triangles[1] = 1; triangles[2] = 2;
            triangles[3] = 3; triangles[4] = 4; triangles[5] = 5;
            triangles[6] = 6; triangles[7] = 8; triangles[8] = 9;
            triangles[9] = 7; triangles[10] = 9; triangles[11] = 8;
            triangles[12] = 12; triangles[13] = 11; triangles[14] = 13;
            triangles[15] = 10; triangles[16] = 11; triangles[17] = 12;
            triangles[18] = 14; triangles[19] = 16; triangles[20] = 15;
            triangles[21] = 16; triangles[22] = 17; triangles[23] = 15;

            int[] outsideTris = new int[3];
            outsideTris[0] = 18;
            outsideTris[1] = 19;
            outsideTris[2] = 20;

            // Maps the crack point from -1.5..1.5 into 0..1 texture space; for example, center.x
            // 1.2 gives u 0.9 and center.x 0 gives 0.5.
            Vector2 uvMiddle = new Vector2((center.x + 1.5f) / 3f, (center.z + 1.5f) / 3f);

            Vector2[] newMeshUV = new Vector2[tempVert.Count];
            newMeshUV[0] = bottomCornerUV; newMeshUV[1] = uvMiddle; newMeshUV[2] = bottomRightUV;
            newMeshUV[3] = topRightUV; newMeshUV[4] = uvMiddle; newMeshUV[5] = topCornerUV;

            // Each duplicated vertex takes the UV of the vertex it copies; for example, vertex 6
            // is bottomCorner again, so it reuses UV 0.
            newMeshUV[6] = newMeshUV[0]; newMeshUV[7] = newMeshUV[3]; newMeshUV[8] = newMeshUV[2];
            newMeshUV[9] = newMeshUV[5]; newMeshUV[10] = newMeshUV[1]; newMeshUV[11] = newMeshUV[4];

            newMeshUV[12] = newMeshUV[2]; newMeshUV[13] = newMeshUV[3]; newMeshUV[14] = newMeshUV[1];
            newMeshUV[15] = newMeshUV[4]; newMeshUV[16] = newMeshUV[0]; newMeshUV[17] = newMeshUV[5];

            newMeshUV[18] = topLeftUV; newMeshUV[19] = uvMiddle; newMeshUV[20] = bottomLeftUV;

            Mesh newMesh = new Mesh();
            newMesh.vertices = tempVert.ToArray();
            // Two submeshes are filled below, so the source mesh needs at least two submeshes for
            // SetTriangles on submesh 1.
            newMesh.subMeshCount = mesh.subMeshCount;

            newMesh.SetTriangles(triangles, 0);
            newMesh.SetTriangles(outsideTris, 1);

            // Normals are computed once the triangles exist; setting the UVs afterwards does not
            // change them.
            newMesh.RecalculateNormals();

            newMesh.uv = newMeshUV;

            tempVert.Clear();

            GameObject go = new GameObject();
            MeshFilter meshFilter = go.AddComponent<MeshFilter>();
            meshFilter.mesh = newMesh;
            MeshRenderer meshRender = go.AddComponent<MeshRenderer>();
            // Copies the tile's current materials, one per submesh, so the piece looks like the
            // tile.
            meshRender.materials = _meshRenderer.materials;
            go.gameObject.name = "New Mesh " + Random.Range(0, 100);
            go.transform.localScale = transform.localScale;
            // Parenting with zero local position and rotation puts the piece exactly on the tile;
            // unparenting below keeps that world pose while letting the piece fly free.
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            // The collider is added after the MeshFilter, so the box fits the piece mesh.
            go.AddComponent<BoxCollider>();
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.mass = 0.05f;

            // Average of the triangle centres of the new piece; the push runs from the crack point
            // toward it.
            Vector3 vecCenter = GetMeshCenter(meshFilter.sharedMesh);

            // The force equals (piece centre − crack point + impact direction) × power, so a
            // harder hit throws pieces both farther outward and farther along the impact.
            Vector3 forceDirection = (vecCenter - center) * force;
            forceDirection += forceNormal * force;

            rb.AddForce(forceDirection);

            // The spin axis is perpendicular to both the impact direction and the outward
            // direction, scaled by 10.
            Vector3 turnDirection = Vector3.Cross(forceNormal, vecCenter - center);
            rb.AddTorque(turnDirection * 10f);

            go.transform.parent = null;
            // Removes the piece once it passes the camera, falls below y -100, or lives longer
            // than 5 s.
            go.AddComponent<destroyWhenOffCamera>();
        }

        /// <summary>
        /// Only the first contact is used. A break needs the closing speed along that contact's
        /// normal to exceed 15 and the other object to be on the "Special" layer.
        /// </summary>
        void OnCollisionEnter(Collision col)
        {
            if (col.contacts == null || col.contacts.Length == 0)
            {
                return;
            }

            // Dot product of the relative velocity with the contact normal. For example, 20
            // units/s straight along the normal gives 20 and breaks the tile, while the same speed
            // at 60° from it gives 10 and does not.
            float power = Vector3.Dot(col.relativeVelocity, col.contacts[0].normal);

            if (power > 15f && col.gameObject.layer == LayerMask.NameToLayer("Special"))
            {
                //break into pieces and add forces
                AudioManager.Play("CS Break Tile-01", SoundType.SFX, 1f);
                // Covers a collision that arrives before Start has cached the mesh.
                if (mesh == null)
                {
                    mesh = GetComponent<MeshFilter>().sharedMesh;
                }

                // Flipped contact normal, used as the direction the pieces are driven.
                Vector3 forceNormal = -col.contacts[0].normal;

                CreateObject(0, forceNormal, power);
                CreateObject(1, forceNormal, power);
                CreateObject(2, forceNormal, power);
                CreateObject(3, forceNormal, power);

                // Hiding the tile stops further collisions from breaking it again.
                gameObject.SetActive(false);
                if (hostile)
                {
                    gameControl.SmashedHostileTile();
                }
                else
                {
                    // A ticket value of 0 or less counts as a plain tile.
                    if(ticketValue > 0)
                    {
                        gameControl.SmashedTicketTile(ticketValue, transform.position);
                    }
                    else
                    {
                        gameControl.SmashedTile();
                    }

                }

        }
        }

        /// <summary>
        /// Averages the centroid of each triangle, with every triangle weighing the same regardless
        /// of size; for example, centroids (0,0,0) and (2,0,0) give (1,0,0). A mesh without
        /// triangles gives Vector3.zero.
        /// </summary>
        public Vector3 GetMeshCenter(Mesh m)
        {
            int numTri = 0;
            Vector3 center = Vector3.zero;

            for (int i = 0; i < m.triangles.Length; i += 3)
            {
                Vector3 x = Vector3.zero;

                for (int j = 0; j < 3; j++)
                {
                    x += m.vertices[m.triangles[i + j]];
                }

                x /= 3;

                center += x;
                numTri++;
            }

            if(numTri == 0)
            {
                return Vector3.zero;
            }

            return center / numTri;
        }
    }
}
