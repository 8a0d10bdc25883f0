/*
 * Manages one cubic cell of a reef scene. It stores coral placements sampled from mesh vertices.
 * Once the cell is reported inside the active area, it spawns a placeholder cube, turns each
 * placement into a world matrix grouped by prefab key, merges each group into combined meshes
 * under the cube, and adds FishTour paths around the corals. Update runs this in two stages, first
 * the cube and then the corals. A static frame counter shared by every cluster lets at most one
 * cluster build corals in any five-frame window.
 */
using UnityEngine;
using System.Collections.Generic;

public class RiffCluster : MonoBehaviour
{
	/// <summary>
	/// When true, the placeholder cube is shown and sized to 95% of a cell; otherwise it stays
	/// hidden at unit scale.
	/// </summary>
	public static	bool		TEST_MODE			= false;

	/// <summary>
	/// Edge length of each cell in world units, and the divisor used by tranformPosToClusterPos.
	/// </summary>
	public static	float		CLUSTER_SIZE		= 64.0f;
	public static	int			CLUSTER_MAX_SCENE	= 64;

	public static	int 		mInitID;
	/// <summary>
	/// Shared by all clusters: the frame after which the next coral build may start.
	/// </summary>
	public static	int 		mFrameCreating		= 0;

	public RCpos[]				mPositions;
	public int					mID;
	public Vector3				mCenterPos;
	public int					mARCnum;
	public Vector3[]			mARCpos;
	public Vector3[]			mARCnorm;
	public Vector3[]			mARCscale;
	/// <summary>
	/// Packed values taken from RCpos.rot_idx and decoded in createClusterObject.
	/// </summary>
	public int[]				mARCrotidx;

	public Bounds				mBounds;
	public Bounds				mBoundsScaled;

	/// <summary>
	/// Transform records keyed by the prefab index decoded from rot_idx; built once in CreateCorals
	/// and kept across Delete.
	/// </summary>
	Dictionary<int,List<RCobj>>	mObjects;
	List<RCcoralsmesh>			mListCoralsMesh;

	// SRC for CombineObjects.
	public GameObject			mGO;
	public Mesh					mClusterMesh;
	bool						mCreated;
	bool						mCoralsCreated;

	public struct RCpos
	{
		public Vector3	pos;
		public Vector3	norm;
		public Vector3	scale;		// xScaler(0.5-1.5) yScaler(0.5-1.0) zScaler
		public int		rot_idx;	// yの回転
		public bool		isFree;		// 共有しないことにしたのでなんでもいい

		public RCpos(Vector3 p, Vector3 n, Vector3 s, int r, int idx)
		{
			pos		= p;
			norm	= n;
			scale	= s;
			// Packs two values: the fourth argument in the low part, which must stay below 1024,
			// and the fifth times 1024. For r = 90 and idx = 3 this gives 3162, which
			// createClusterObject splits back into 90 and 3.
			rot_idx	= idx*1024 + r;
			isFree	= true;
		}
	};

	public struct RCobj
	{
		public 	int		idx_prefab;
		public	Matrix4x4	mat;
		public	Vector3	norm;	

		public RCobj( int idx, ref Transform tr, Vector3 n )
		{
			idx_prefab	= idx;
			// Matrix4x4 is a struct, so the record keeps the world matrix as it was at
			// construction, not later changes to the Transform.
			mat			= tr.localToWorldMatrix;
			norm		= n;
		}
	};

	public struct RCcoralsmesh
	{
		public int		idxPrefab;
		public int		vertCntPrefab;
		public	Mesh	combined_mesh;

		public RCcoralsmesh( int idx, int vc, Mesh cm )
		{
			idxPrefab		= idx;
			vertCntPrefab	= vc;
			combined_mesh	= cm;
		}
	};

	public void init( GameObject parent , Vector3 pos , Vector3 scale , int id )
	{
		mID			= id;
		mCenterPos	= pos;

		Vector3 BSIZE	= new Vector3( CLUSTER_SIZE, CLUSTER_SIZE, CLUSTER_SIZE );
		mBounds = new Bounds( pos, BSIZE );
		// For pos (64,0,0) and scale (2,1,1), mBounds is centred at (64,0,0) with side 64, while
		// mBoundsScaled is centred at (128,0,0) with size (128,64,64).
		pos.Scale( scale );
		BSIZE.Scale( scale );
		mBoundsScaled = new Bounds( pos, BSIZE );
	}

	// Boundsを提供
	public Bounds getBounds()
	{ 
		return mBounds;
	}

	public static int round( float val )
	{
		return Mathf.RoundToInt( val );
	}

	// ワールド座標からクラスター位置を検出
	public static Vector3 tranformPosToClusterPos( Vector3 pos )
	{
		// Rounds each axis to the nearest cell index: (100, -20, 31) divides to about (1.56,
		// -0.31, 0.48) and gives (2, 0, 0).
		Vector3 ret = new Vector3(	round( pos.x / CLUSTER_SIZE), 
									round( pos.y / CLUSTER_SIZE), 
									round( pos.z / CLUSTER_SIZE)	);
		return ret;
	}

	public void addObject( int idx , ref Transform tr , Vector3 n )
	{
		RCobj drt	= new RCobj( idx , ref tr , n );

		List<RCobj>	rlist;
		if ( mObjects.ContainsKey( idx ) == true )
		{
			rlist	= mObjects[idx];
		}
		else
		{
			rlist	= new List<RCobj>();
			mObjects.Add( idx , rlist );
		}
		rlist.Add( drt );
	}

    // CombineObjects light (same prefab model)
	void combineChildGrpStatic( Transform parent_transform , Vector3 scale , ref List<RCobj> obj_list , GameObject goCoral , int idx_pref , int vertCntCoral )
	{
		Matrix4x4[]	aMat = new Matrix4x4[ obj_list.Count ];
		Vector3[]	aNorm= new Vector3[ obj_list.Count ];
		int ii	= 0;
		foreach( RCobj robj in obj_list )
		{
			aMat[ii]	= robj.mat;
			aNorm[ii]	= robj.norm;
			++ii;
		}

		// The prefab copy holds the merged mesh, and its transform sits at the scaled cluster
		// center under the parent, so merged vertices, which carry only the recorded matrices, are
		// offset by the cluster position.
		GameObject goR	= (GameObject)Instantiate( goCoral , mCenterPos , Quaternion.identity );
		goCoral			= null;
		goR.layer = LayerMask.NameToLayer( Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER );
		goR.name			= "X_CORAL_" + idx_pref;
		goR.transform.localScale	= scale;
		Vector3 v_pos		= mCenterPos;
		v_pos.Scale( scale );
		goR.transform.position		= v_pos;
		goR.transform.parent	= parent_transform;
		goR.renderer.castShadows	= false;
		goR.renderer.receiveShadows	= false;

		MeshFilter	mfs	= goR.GetComponent<MeshFilter>();
		if ( mfs.mesh != null )
		{
			// The merged mesh replaces the copy's mesh and is recorded with its prefab key and
			// per-copy vertex count for UpdateCorals.
			Mesh mdst	= CombineObjects( ref aMat , ref aNorm , ref mfs );
			mfs.mesh	=mdst;
			mListCoralsMesh.Add( new RCcoralsmesh( idx_pref , vertCntCoral , mdst ));
		} 
	}

    // CombineObjects depend prefab model with multi mesh.
	public void combineAllChildsStatic( Transform parent_transform , Vector3 scale )
	{
		Dictionary<int,List<RCobj>>.ValueCollection coll = mObjects.Values;
		foreach( List<RCobj> rlist in coll )
		{
			if ( rlist.Count > 0 )
			{
				int		idx_prefab	= rlist[0].idx_prefab;
				GameObject goObj	= CreateRiffStaticObjects.GetRiffObj( idx_prefab );
				if ( goObj != null )
				{
					MeshFilter	mfClus	= goObj.GetComponent<MeshFilter>();
					int vertCnt			= mfClus.mesh.vertexCount;
					// Splits each prefab group so that one merged mesh holds at most 65000
					// vertices. With 500 vertices per copy, groupCntMax is 130, and 300 records
					// give gCreateNum 3 with groups of 130, 130 and 40. When the count divides
					// evenly, the last pass gets 0 and the check below skips it.
					int groupCntMax		= 65000 / vertCnt;
					int	gCreateNum		= rlist.Count / groupCntMax + 1;
					if ( gCreateNum == 0 )	gCreateNum = 1;

					int nnadd = 0;
					for ( int gcreate = 0 ; gcreate < gCreateNum ; ++gcreate )
					{
						if ( gcreate == (gCreateNum - 1) )
						{
							groupCntMax		= rlist.Count - nnadd;
						}

						if ( groupCntMax > 0 )
						{
							List<RCobj> rr = rlist.GetRange( nnadd , groupCntMax );
							combineChildGrpStatic( parent_transform , scale , ref rr , goObj , idx_prefab , vertCnt );
							nnadd	+= groupCntMax;
						}
					}
				}
			}
		}
	}

	public void SetVisible( bool visible )
	{
		if ( mGO != null )
		{
			mGO.SetActive( visible );
		}
	}

	public void UpdateCorals()
	{
		// Acts only after the cube exists and meshes were recorded; each recorded mesh receives
		// the normals of every record for its prefab key.
		if ( (mGO != null) && (mListCoralsMesh != null) )
		{
			Debug.Log( "UPDATE CORALS : " + mGO.name );
			foreach (RCcoralsmesh rcm in mListCoralsMesh )
			{
				int idxPrefab		= rcm.idxPrefab;
				List<RCobj> obj_list= mObjects[idxPrefab];
				Vector3[]	aNorm	= new Vector3[ obj_list.Count ];
				int ii	= 0;
				foreach( RCobj robj in obj_list )
				{
					aNorm[ii++]	= robj.norm;
				}
				updateCoralsMeshLight( ref aNorm , rcm.combined_mesh , rcm.vertCntPrefab );
			}
		}
	}

	private Mesh CombineObjects( ref Matrix4x4[] aTrans , ref Vector3[] aNorm , ref MeshFilter pm )
	{
		// One combine entry per matrix, all sharing the filter's mesh, so the new Mesh holds N
		// transformed copies of the same geometry.
		CombineInstance[] combine = new CombineInstance[aTrans.Length];
		for ( int i = 0 ; i < aTrans.Length ; ++i )
		{
			combine[i].mesh			= pm.mesh;
			combine[i].transform	= aTrans[i];
		}
		Mesh mWillCombine	= new Mesh();
		mWillCombine.CombineMeshes( combine );

		return mWillCombine;
	}

	private void updateCoralsMeshLight( ref Vector3[] aNorm , Mesh combined_mesh , int vertCntPrefab )
	{
	}

//////////////////////
	public void EnableShadow( bool val )
	{
		// Affects only the cube's renderer; the coral copies had shadows turned off in
		// combineChildGrpStatic.
		if ( mGO && mGO.renderer )
		{
			mGO.renderer.castShadows	= val;
			mGO.renderer.receiveShadows	= val;
		}
	}

	public void createFishTours()
	{
		Vector3 vmulR	= CreateRiffStaticObjects.GetLossyScale();
		int esFish		= CreateRiffStaticObjects.GetFishesEveryCoral();

		const float rbound_height	= 2.0f;
		// One tour per esFish-th coral position, so esFish must be positive. With 20 positions and
		// esFish 5, tours start at 0, 5, 10 and 15.
		for ( int o=0 ; o<mARCnum ; o+=esFish )
		{
			Vector3 v	= mARCpos[o];
			Vector3 n	= mARCnorm[o];
			Quaternion rot	= Quaternion.identity;
			rot.SetFromToRotation( Vector3.up , n );	// PlayerでQuaternion.Euler()使っているならば、これが必要
			Matrix4x4 m	= Matrix4x4.TRS( Vector3.zero , rot , Vector3.one );	// 上記のplayer側がこのように仮定した場合

			// The integer Random.Range excludes its upper bound, so num is 7 to 10 and the line
			// holds num + 1 points.
			int num		= Random.Range( 7 , 10+1 );
			int idxT	= 0;
			Vector3[]	vecLine	= new Vector3[num+1];	// coralのポソよりはscale大きい
			Vector3	vecCenter	= mCenterPos + v;
			vecCenter.Scale( vmulR );
			Vector3	vecNormal	= mCenterPos + v + n;
			vecNormal.Scale( vmulR );
			// The first point lies one normal length out from the coral.
			vecLine[idxT++]		= vecNormal;

			bool bReached	= false;

			float hdeg	= 0.0f;
			for ( int n2=0 ; n2<num ; ++n2 )
			{
				float rlen	= Random.Range( 2.0f , 3.0f );
				float vhei	= 2.0f;
				// Above depth -5, rhei is fixed at 0.5.
				if ( vecCenter.y > -5.0f )
					vhei	= 0.5f;	// 浅いところはスペース考え上げる
				float rhei	= Random.Range( 0.5f , vhei );

				// Each step places a point 2 to 3 units out in a direction hdeg degrees around
				// local up, tilted by rhei and turned by m to circle the coral's normal. Since
				// hdeg grows by 25 to 39 degrees, 10 steps cover roughly 250 to 390 degrees.
				float x		= Mathf.Cos( hdeg * Mathf.Deg2Rad );
				float z		= Mathf.Sin( hdeg * Mathf.Deg2Rad );
				Vector3 v3	= new Vector3( x , rhei , z ).normalized;
				Vector3 v3t	= m.MultiplyVector( v3 );

				Vector3 f	= mCenterPos + v + v3t * rlen;

				f.Scale( vmulR );
				// Points that would rise above -0.5 are held at -0.2.
				if ( f.y > -0.5f )
				{
					f.y	= -0.2f;
					bReached	= true;
				}
				vecLine[idxT++]	= f;
				hdeg += Random.Range( 25 , 40 );
			}

			int fish_idx	= Random.Range( 0 , CreateRiffStaticObjects.GetNumRiffTestFishes() - 1 );
			float fish_speed= Random.Range( 0.5f , 1.0f );
			// Each tour is a new FishTour component on the cluster cube, so Destroy in Delete
			// removes it with the cube.
			FishTour ft		= mGO.AddComponent<FishTour>();
			ft.init( o , fish_idx , fish_speed , mGO.transform , vecLine );// ( idx , model idx , line );
		}
	}

//////////////////////
	// (指定用Mesh) combine targetのCoral Objectを生成してRiffオブジェクト追加
	public void SetObjectPositions( ref List<RCpos> aRCpos )
	{
		mARCnum		= aRCpos.Count;
		mARCpos		= new Vector3[mARCnum];
		mARCnorm	= new Vector3[mARCnum];
		mARCscale	= new Vector3[mARCnum];
		mARCrotidx	= new int[mARCnum];
		for ( int nn=0; nn<mARCnum; ++nn )
		{
			mARCpos[nn]		= aRCpos[nn].pos;
			mARCnorm[nn]	= aRCpos[nn].norm;
			mARCscale[nn]	= aRCpos[nn].scale;
			mARCrotidx[nn]	= aRCpos[nn].rot_idx;
		}
	}


	// (指定用Mesh) combine 内で使用予定 Mesh切っ先のPositionを取得して positionItar/12個Coral-OBJを作る
	public void CreateMeshObjectPositions( ref Mesh mesh , Vector3 scale , int range_min , int range_max )
	{
		Vector3[] aV	= mesh.vertices;
		Vector3[] aN	= mesh.normals;

		// Picks vertices at a random stride. The first index is in [0, range_min) and each next
		// one adds range_min to range_max - 1, so with 10 and 14 a start of 4 may pick 4, 16, 27
		// and so on.
		int idx		= Random.Range( 0 , range_min );
		int cnt		= 0;
		List<RCpos> lst	= new List<RCpos>();
		for ( int nn=0; nn<mesh.vertexCount; ++nn )
		{
			Vector3 v	= aV[nn];
			Vector3 n	= aN[nn];

			if ( idx == nn )
			{
				int rot_idx	= Random.Range( 0 , 1024 );	// rot_idx：yの回転
				int base_idx= Random.Range( 0 , 360 );	// base_idx：基準回転
				Vector3 vs	= new Vector3( Random.Range( 0.5f,1.5f ) , Random.Range( 0.5f,1.0f ) , Random.Range( 0.5f,1.5f ) );
				// The 0-359 value goes into the low part of rot_idx and the 0-1023 value into the
				// high part, which createClusterObject decodes as yaw and prefab key.
				lst.Add( new RCpos( v , n , vs , base_idx , rot_idx ) );
				++cnt;
				idx		+= Random.Range( range_min , range_max );
			}
		}

		SetObjectPositions( ref lst );
	}

	private void createClusterObject( Vector3 pos , Vector3 norm , Vector3 sc , int rot_idx )
	{
		int yrot	= rot_idx % 1024;	// rot_idx：yの回転
		int idx		= rot_idx / 1024;	// base_idx：基準回転
		// The temporary object only composes scale, position and rotation into a world matrix;
		// addObject keeps the matrix, then the object is destroyed.
		GameObject go	= new GameObject();
		Transform tr	= go.transform;
		float basescl	= 0.7f;
		Vector3 rscl	= new Vector3( Random.Range(0.7f,1.5f) , Random.Range(0.5f,1.0f) , Random.Range(0.7f,1.5f) );
		tr.localScale	= basescl * rscl;
		// set pos
		tr.Translate( pos );

		// Tilts up onto the normal, then yaws by yrot degrees about the object's own up axis.
		Quaternion drot	= Quaternion.identity;
		drot.SetFromToRotation( Vector3.up, norm );
		Quaternion rot		= Quaternion.AngleAxis( (float)yrot , Vector3.up );
		tr.localRotation	= drot * rot;

		addObject( idx , ref tr , norm );

		Destroy( go );
	}

	// used in Combine.
	public void Delete()
	{
		// Clearing both flags lets Update build the cube and corals again, reusing the stored
		// mObjects.
		if ( mCreated && ( mGO != null ) )
		{
			Destroy( mGO );
			mGO				= null;
			mCreated		= false;
			mCoralsCreated	= false;
		}
	}


	public void CreateCorals()
	{
		// Needs mGO, which Update creates, because merged meshes and fish tours attach to it.
		if ( mARCnum > 0 )
		{
			mListCoralsMesh	= new List<RCcoralsmesh>();
			// Records are built only on the first call, so rebuilding after Delete reuses the same
			// random scales.
			if ( mObjects == null )
			{
				mObjects	= new Dictionary<int, List<RCobj>>();
				for ( int n=0; n<mARCnum; ++n )
				{
					createClusterObject( mARCpos[n] , mARCnorm[n] , mARCscale[n] , mARCrotidx[n] );
				}
			}

			// 結局 /mObjects/を scale=1.0で combineする
			Vector3 vscl= Vector3.one;
			combineAllChildsStatic( mGO.transform , vscl );
			Resources.UnloadUnusedAssets();

			createFishTours();
		}
	}
	bool IsNoCreationLock()
	{
		return ( ( Time.frameCount > mFrameCreating ) ? true : false );
	}
	void LockCreation()
	{
		// Called at frame 100, this blocks every cluster until frame 105.
		mFrameCreating = Time.frameCount + 4;
	}

	public void Start()
	{
	}

    public void Update()
    {
		if ( IsNoCreationLock() )
		{
			// Stage one only reads the lock: when the cell is reported inside, a cube marks it and
			// the cluster is registered.
			if ( ( mCreated == false ) && CreateRiffStaticObjects.isClusterInside( this ) )
			{
				float scl	= ( TEST_MODE ? (CLUSTER_SIZE * 0.95f) : 1.0f );

				GameObject go = GameObject.CreatePrimitive( PrimitiveType.Cube );
				go.transform.localScale		= Vector3.one * scl;
				go.name						= "Xcluster_" + mID + " " + mCenterPos;
				go.transform.localPosition	= mCenterPos;
				go.renderer.sharedMaterial.color	= new Color( 0.0f , 0.0f , 1.0f , 0.3f );
				go.renderer.sharedMaterial.shader	= Shader.Find("Transparent/Diffuse");
				go.renderer.enabled			= TEST_MODE;
				mGO							= go;

				CreateRiffStaticObjects.AddCurrentCluster( this );
				mCreated	= true;
			}
		}

		// Stage two can follow stage one in the same frame, and it sets the lock before building
		// so that other clusters wait.
		if ( mCreated  && (mCoralsCreated == false) )
		{
			if ( IsNoCreationLock() )
			{
				LockCreation();
				CreateCorals();
				mCoralsCreated	= true;
			}
		}
    }

}
