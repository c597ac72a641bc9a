/*
 * Spreads per-voxel light values breadth-first through chunks. AddSunLights gives full brightness
 * (255) to each open voxel from the top of every column down to the first nonzero voxel, and
 * queues each of them. PropagateLight drains the queue, brightening empty face neighbors,
 * including ones across chunk borders found through GetChunk, and queues every voxel it changes.
 * Nodes come from a pool created up front and are pushed back as they are dequeued. A Stack Pop on
 * an empty pool throws, so the number of queued nodes must stay within the pool size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using radium;

public class TerrainLightManager
{
    public Queue<LightNode> lights;
    Stack<LightNode> lightPool;
   
    /* Constant tables for propagation */
    radium.IntVec3[] neighbors = new radium.IntVec3[6];
    Neighbor[] dirs = new Neighbor[6];

    public TerrainLightManager()
    {
        // 1048576 is 2^20 nodes, all created in the constructor.
        int PRE_ALLOCATION = 1048576;
        this.lights = new Queue<LightNode>(PRE_ALLOCATION);
        this.lightPool = new Stack<LightNode>(PRE_ALLOCATION);

        for (int i = 0; i < PRE_ALLOCATION; i++)
        {
            this.lightPool.Push(new LightNode());
        }

        // neighbors[i] and dirs[i] describe the same face, so the two tables must keep matching
        // indices.
        neighbors[0] = new IntVec3(1, 0, 0);
        neighbors[1] = new IntVec3(-1, 0, 0);

        neighbors[2] = new IntVec3(0, 1, 0);
        neighbors[3] = new IntVec3(0, -1, 0);

        neighbors[4] = new IntVec3(0, 0, 1);
        neighbors[5] = new IntVec3(0, 0, -1);

        dirs[0] = Neighbor.POS_X;
        dirs[1] = Neighbor.NEG_X;

        dirs[2] = Neighbor.POS_Y;
        dirs[3] = Neighbor.NEG_Y;

        dirs[4] = Neighbor.POS_Z;
        dirs[5] = Neighbor.NEG_Z;
    }

    public void AddLight(IntVec3 pos, int lightIdx, TerrainChunk chunk)
    {
        LightNode node = lightPool.Pop();
        node.pos = pos;
        node.idx = lightIdx;
        node.chunk = chunk;

        lights.Enqueue(node);
    }

    public void AddSunLights(TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 chunkPos = new IntVec3();

        // The bounds 32 and 255 match the TerrainData defaults chunkWidth 32 and chunkHeight 256.
        for (chunkPos.x = 0; chunkPos.x < 32; chunkPos.x++)
        {
            for (chunkPos.z = 0; chunkPos.z < 32; chunkPos.z++)
            {
                for (chunkPos.y = 255; chunkPos.y >= 0; chunkPos.y--)
                {
                    if (voxels.GetVoxel(chunkPos) != 0)
                    {
                        break;
                    }

                    int chunkIdx = TerrainChunk.PosToLightingIdx(chunkPos);

                    chunk.voxelLighting[chunkIdx] = 255;
                    AddLight(chunkPos, chunkIdx, chunk);
                }
            }
        } 
    }

    /* Propagate light changes */
    public void PropagateLight()
    {
        int lightFalloff = 10;
        int transparentFalloff = 20;
        
        while (lights.Count > 0)
        {
            /* Remove the node and add it back to our pool */
            LightNode node = lights.Dequeue();
            lightPool.Push(node);

            TerrainChunk nodeChunk = node.chunk;
            int lightVal = nodeChunk.voxelLighting[node.idx];

            for (int i = 0; i < 6; i++)
            {
                IntVec3 checkPos = node.pos + neighbors[i];
                // checkPos is passed by ref, so the position looked up below is whatever GetChunk
                // leaves in it; null means there is no chunk on that side.
                TerrainChunk checkChunk = nodeChunk.GetChunk(ref checkPos, dirs[i]);

                if (checkChunk == null)
                {
                    continue;
                }

                if (checkChunk.voxels.GetVoxel(checkPos) != 0)
                {
                    continue;
                }

                int checkChunkIdx = TerrainChunk.PosToLightingIdx(checkPos);
                int cli = checkChunk.voxelLighting[checkChunkIdx];

                // With lightVal 255, a neighbor at 0 differs by 255 > 20 and becomes 245, while a
                // neighbor at 240 differs by 15 and is skipped.
                if (cli == 255 || lightVal - cli <= transparentFalloff)
                {
                    continue;
                }

                // Reaching here means lightVal exceeds cli by at least 21, so lightVal - 10 is at
                // least 11 and the byte cast cannot wrap.
                checkChunk.voxelLighting[checkChunkIdx] = (byte)(lightVal - lightFalloff);
                AddLight(checkPos, checkChunkIdx, checkChunk);

            }
        }
    }
}
