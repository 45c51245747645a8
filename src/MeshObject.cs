/*
 * Loads a 3D model from either an X file or a DDD text file into a Direct3D mesh and draws it on a
 * WorldWind globe at a geographic position and attitude. The constructor chooses the loader by
 * file extension, and both loaders fill the parallel material and texture arrays, indexed by
 * subset, that Render walks. SetPosition stores latitude, longitude, altitude and attitude and
 * derives the distance from the globe centre, which Render uses to build the world transform.
 * Render lights and draws every subset, may draw a gray line from the model down to the equatorial
 * radius, restores the device's world transform, and updates a 30×30 screen rectangle around the
 * projected position.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Globalization;

using WorldWind;
using WorldWind.Camera;
using WorldWind.Renderable;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ALRITRA
{
	public class MeshObject : RenderableObject
	{
		/// <summary>
		/// One face line of a DDD file: a point count, three vertex indices, the subset (material
		/// slot), then backculling, alpha, an RGB colour and flags. The loader uses only the
		/// indices, the subset and the RGB values.
		/// </summary>
		public struct DDDFaceDescriptor
			{
				public int points;
				public short i1;
				public short i2;
				public short i3;
				public int subset;
				public int backculling;
				public float alfa;
				public int R;
				public int G;
				public int B;
				public int flags;
			}
		/// <summary>
		/// Replaced after loading by a clone that carries normals; released in Dispose.
		/// </summary>
		Mesh _mesh = null;
        string _meshFilePath;

        /// <summary>
        /// Parallel arrays: Render draws subset i with material i and texture i, and a null texture
        /// draws that subset untextured.
        /// </summary>
        Material[] _meshMaterials;
        Texture[] _meshTextures;

        /// <summary>
        /// Latitude and longitude are in degrees. The attitude values are added in Render to
        /// offsets that SetOffset stores in radians, so they are used as radians.
        /// </summary>
        float _lat;
        float _lon;
        float _yaw;
        float _pitch;
        float _roll;

        float _yawoffset;
        float _pitchoffset;
        float _rolloffset;

        Device _device = null;
        /// <summary>
        /// Distance from the globe centre: equatorial radius plus vertical exaggeration times
        /// altitude. With altitude 2000 and exaggeration 1 it is the equatorial radius plus 2000.
        /// </summary>
        double _layerRadius;
        float _scaleFactor;
        World _parentWorld;
        DrawArgs _drawArgs;
        /// <summary>
        /// Set by SetWind; the direction rotates the transform Render builds for the ground line.
        /// </summary>
        short windDirectionDegrees;
        float windSpeedKmh;
        Material whiteMaterial;
        /// <summary>
        /// Two gray vertices whose coordinates Render rewrites before each draw.
        /// </summary>
        CustomVertex.PositionColored[] lineToGround = new CustomVertex.PositionColored[2];
        /// <summary>
        /// Eight blue vertices tracing an arrow 10 units long along +X; the last vertex repeats the
        /// first, closing the outline.
        /// </summary>
        CustomVertex.PositionColored[] windArrow = new CustomVertex.PositionColored[8];

        /// <summary>
        /// v3XYZ is the Cartesian position from SetPosition; Render projects it to the screen into
        /// v3screenPos.
        /// </summary>
        Vector3 v3screenPos;
        Vector3 v3XYZ;
        private double _altitudeMSL = 1000;
        Point ptScreenPos;
        /// <summary>
        /// Recomputed by every Render as a 30×30 pixel square centred on the projected model
        /// position.
        /// </summary>
        public Rectangle rectGlider;
        /// <summary>
        /// Texture width read from the DDD header; it divides marker coordinates into the 0..1
        /// texture range.
        /// </summary>
        private int 	_sizebmp;
        private string 	_filetexture1;
        private string 	_filetexture2;
        private int 	_c3DPoints;
        private int		_cFaces;

        /// <summary>
        /// Creates renderable mesh object that has a position in space and moves relative to 
        /// ground and scene.
        /// </summary>
        /// <param name="Name">Description of mesh object</param>
        /// <param name="meshFilePath">Full path to the mesh (X or DDD) file</param>
        /// <param name="world">Parent world</param>
        /// <param name="drawArgs">Drawing arguments holding the device</param>
        /// <param name="Scale">Scale factor of the mesh</param>
        public MeshObject(
            string Name,
            string meshFilePath,
            World world,
            DrawArgs drawArgs,
            float Scale)
            :
            base(Name)
        {

            _parentWorld = world;
            _drawArgs = drawArgs;
            _device = drawArgs.device;
            _meshFilePath = meshFilePath;
            _scaleFactor = Scale;
            // Runs before any model is loaded, so _parentWorld must already be set because
            // SetPosition reads its EquatorialRadius. Passing false leaves the camera untouched.
            this.SetPosition(39.0f, -119.5f, 2000, 0f, 0f, 0f, false);
            v3screenPos = new Vector3();
            v3XYZ = new Vector3();
            ptScreenPos = new Point();
            rectGlider = new Rectangle();

            // One white material shared by every textured subset, so textures show in their own
            // colours.
            whiteMaterial = new Material();
            whiteMaterial.Ambient = System.Drawing.Color.FromArgb(255, 255, 255);
            whiteMaterial.Diffuse = whiteMaterial.Ambient;

            // The extension test ignores case through ToLower. Any extension other than .x or .ddd
            // throws, so a constructed object always has a mesh. Both loaders need _device and
            // whiteMaterial, which are set above.
            if (System.IO.Path.GetExtension(meshFilePath).ToLower() == ".x")
            {
                LoadMeshX();                                                                                                    
            }                                                                                                                   
            else if (System.IO.Path.GetExtension(meshFilePath).ToLower() == ".ddd")                                                
            {                                                                                                                       
                LoadMeshDDD();                                                                                                
            }
			else
				throw new System.ArgumentException("Invalid Model File Extension");
            this.IsOn = true;

            lineToGround[0] = new CustomVertex.PositionColored(0, 0, 0, System.Drawing.Color.Gray.ToArgb());
            lineToGround[1] = new CustomVertex.PositionColored(0, 0, 0, System.Drawing.Color.Gray.ToArgb());

            // Wind arrow

            windArrow[0] = new CustomVertex.PositionColored(0f, -2f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[1] = new CustomVertex.PositionColored(7f, -2f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[2] = new CustomVertex.PositionColored(7f, -4f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[3] = new CustomVertex.PositionColored(10f, 0f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[4] = new CustomVertex.PositionColored(7f, 4f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[5] = new CustomVertex.PositionColored(7f, 2f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[6] = new CustomVertex.PositionColored(0f, 2f, 0f, System.Drawing.Color.Blue.ToArgb());
            windArrow[7] = new CustomVertex.PositionColored(0f, -2f, 0f, System.Drawing.Color.Blue.ToArgb());
        }//constructor

        #region funcities

        /// <summary>
        /// Converts degrees to radians. Render adds these offsets to yaw, pitch and roll so the
        /// model's own axes can be corrected.
        /// </summary>
        public void SetOffset(float yaw, float pitch, float roll)
        {
            this._yawoffset = (float)MathEngine.DegreesToRadians(yaw);
            this._pitchoffset = (float)MathEngine.DegreesToRadians(pitch);
            this._rolloffset = (float)MathEngine.DegreesToRadians(roll);
        }

        /// <summary>
        /// Recomputes the radius and the Cartesian position on every call. With fSetCamera, the
        /// camera gets latitude, longitude and radius packed into one Vector3 and is told to follow
        /// the glider.
        /// </summary>
        public void SetPosition(float latitude, float longitude, double altitudeMSL,
            float yaw, float pitch, float roll, bool fSetCamera)
        {
            _lat = latitude;
            _lon = longitude;
            _altitudeMSL = altitudeMSL;

            _yaw = yaw;
            _pitch = pitch;
            _roll = roll;
            _layerRadius = _parentWorld.EquatorialRadius +
                WorldWind.World.Settings.VerticalExaggeration *
                _altitudeMSL;

            v3XYZ = MathEngine.SphericalToCartesian(_lat, _lon, _layerRadius);
            if (fSetCamera)
            {
                _drawArgs.WorldCamera.PositionGliderLatLon = new Vector3(_lat, _lon, (float)_layerRadius);
                _drawArgs.WorldCamera.CameraOnGlider = true;
            }
            return;
        }//SetPosition

        
        #region IRenderable Members

        /// <summary>
        /// Only stores drawArgs and sets the flag; Update calls this once, on the first frame.
        /// </summary>
        public override void Initialize(DrawArgs drawArgs)
        {
            _drawArgs = drawArgs;

            isInitialized = true;
        }

        #endregion

        #region Load Routines


		/// <summary>
		/// Header lines are read in fixed order: author, version, texture width, first texture
		/// file, second texture file, then the centre/scale line. The version is parsed and
		/// discarded, so a non-integer throws. A null second texture, which happens when the stream
		/// ends, gives two material slots instead of three. Slot 0 is the untextured one, and its
		/// colour comes from ReadDataDDD.
		/// </summary>
		void ReadHeaderDDD(TextReader r)
		{
			char[]	delimiters = new char[] { ' ' };
			string	record;

			record = r.ReadLine();							// written by
			record = r.ReadLine();							// version
			Convert.ToInt32(record);
			record = r.ReadLine();							// texture width
			_sizebmp = Convert.ToInt32(record);
			_filetexture1 = r.ReadLine();
			_filetexture2 = r.ReadLine();
			// Texture file names are resolved relative to the model file's folder.
			string directory = System.IO.Path.GetDirectoryName(_meshFilePath);
			int numberofmaterial = 2;
			if (_filetexture2!=null)
				numberofmaterial = 3;
            _meshMaterials = new Material[numberofmaterial];
            _meshTextures = new Texture[numberofmaterial];
            string texturePath1 = System.IO.Path.Combine(directory, _filetexture1);
            _meshTextures[0] = null;
            _meshTextures[1] = TextureLoader.FromFile(_device, texturePath1);
            _meshMaterials[1] = whiteMaterial;
			if (numberofmaterial==3) 
			{
				string texturePath2 = System.IO.Path.Combine(directory, _filetexture2);
	            _meshTextures[2] = TextureLoader.FromFile(_device, texturePath2);
	            _meshMaterials[2] = whiteMaterial;
			}; 
			// The line is split on spaces and its first two entries are parsed as integers; fewer
			// than two entries throws.
			record = r.ReadLine();							// lcenter lscale blockcenter
			string[] values = record.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
			double dcenter = Convert.ToInt32(values[0]);	// world center
			double dscale  = Convert.ToInt32(values[1]);	// world scale
		}//ReadHeaderDDD

		/// <summary>
		/// Reads four sections in order: points, faces, texture markers, and then one texture face
		/// per face. It then rotates the points, builds the mesh and adds normals. It needs
		/// ReadHeaderDDD to have run first for _meshMaterials and _sizebmp.
		/// </summary>
		void ReadDataDDD (TextReader r)
		{

			bool	fFirstTime = false;		// for material settings
			DDDFaceDescriptor[] ddddata;
			CustomVertex.PositionTextured[]	pt;
			short[]			indices;

			Vector2[]		markers;
			char[]			delimiters = new char[] { ' ' };
			int				i, j;
			
			string			record;
			string[]		value;
			int				ivalue1, ivalue2, ivalue3;

			record = r.ReadLine();							// num3D
			_c3DPoints = Convert.ToInt32(record);
			pt =new CustomVertex.PositionTextured[_c3DPoints];	

			for  (i=0; i<_c3DPoints; i++)
			{
				record = r.ReadLine();
				value = record.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
				if (value.Length!=3)	// X, Y, Z
					throw new System.ArgumentException("Invalid 3D point set in Model");
				// File values are taken in reverse order and the first is negated: the line "1 2
				// 3" gives X=3, Y=2, Z=-1.
				pt[i].X = (float)Convert.ToDouble(value[2], CultureInfo.InvariantCulture);
				pt[i].Y = (float)Convert.ToDouble(value[1], CultureInfo.InvariantCulture);
				pt[i].Z = -(float)Convert.ToDouble(value[0], CultureInfo.InvariantCulture);
 			};

			record = r.ReadLine();							// numFaces
			_cFaces = Convert.ToInt32(record);
			ddddata = new DDDFaceDescriptor[_cFaces];
			// Three indices per face, in face order; entries must fit in a short or
			// Convert.ToInt16 throws.
			indices = new short[_cFaces*3];
			j=0;
			for (i=0; i<_cFaces; i++)
			{
				record = r.ReadLine();
				value = record.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
				if (value.Length!=11)
					throw new System.ArgumentException("Invalid Index in Model");
				ddddata[i].points		= Convert.ToInt32(value[ 0]);
				indices[j++] = ddddata[i].i1 = Convert.ToInt16(value[ 1]);
				indices[j++] = ddddata[i].i2 = Convert.ToInt16(value[ 2]);
				indices[j++] = ddddata[i].i3 = Convert.ToInt16(value[ 3]);
				ivalue1					= Convert.ToInt32(value[ 4]);
				ddddata[i].subset			= ivalue1;
				ddddata[i].backculling		= Convert.ToInt32(value[ 5]);
				ddddata[i].alfa				= (float) Convert.ToDouble(value[ 6], CultureInfo.InvariantCulture);
				ddddata[i].R				= Convert.ToInt32(value[ 7], CultureInfo.InvariantCulture);
				ddddata[i].G				= Convert.ToInt32(value[ 8], CultureInfo.InvariantCulture);
				ddddata[i].B				= Convert.ToInt32(value[ 9], CultureInfo.InvariantCulture);
				ddddata[i].flags			= Convert.ToInt32(value[10]);

				// Only the first face with subset 0 sets slot 0's colour. Because Material is a
				// struct held in the array, this edits the array element in place.
				if (ivalue1 == 0 && !fFirstTime)
				{
					_meshMaterials[0].Ambient = Color.FromArgb (ddddata[i].R, ddddata[i].G, ddddata[i].B);
					_meshMaterials[0].Diffuse = _meshMaterials[0].Ambient;
					fFirstTime = true;
				};
			};

			record = r.ReadLine();							// numMarkers
			Int32 numMarkers = Convert.ToInt32(record);
			markers = new Vector2[numMarkers];
	
			for (i=0; i<numMarkers; i++)
			{
				record = r.ReadLine();						// u,v
				value = record.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
				if (value.Length!=2)	// u, v
					throw new System.ArgumentException("Invalid texture point set in Model");
				double lu = Convert.ToDouble(value[0], CultureInfo.InvariantCulture);
				double lv = Convert.ToDouble(value[1], CultureInfo.InvariantCulture);
				// u is scaled by the texture width and v is flipped. With width 256, the marker
				// (64, 64) becomes (0.25, 0.75).
				markers[i].X = (float) ( lu / _sizebmp);
				markers[i].Y = (float) ((_sizebmp - lv) / _sizebmp);
			};


			record = r.ReadLine();							// numTxt
			// The count is parsed and discarded; the loop below runs once per face instead.
			Convert.ToInt32(record);
			// Texture coordinates are stored per vertex, so a vertex shared by several faces keeps
			// the coordinates of the last face that names it.
			for (i=0; i<_cFaces; i++)
			{
				record = r.ReadLine();
				value = record.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
				if (value.Length!=4)	
					throw new System.ArgumentException("Invalid txt face point set in Model");
				ivalue1 = Convert.ToInt32(value[1]);
				ivalue2 = Convert.ToInt32(value[2]);
				ivalue3 = Convert.ToInt32(value[3]);
				// One texture face per face, in the order of the faces.
				DDDFaceDescriptor face = ddddata[i];
				int i1 = face.i1;
				int i2 = face.i2;
				int i3 = face.i3;
				pt[i1].Tu = markers[ivalue1].X;
				pt[i1].Tv = markers[ivalue1].Y;
				pt[i2].Tu = markers[ivalue2].X;
				pt[i2].Tv = markers[ivalue2].Y;
				pt[i3].Tu = markers[ivalue3].X;
				pt[i3].Tv = markers[ivalue3].Y;
			};

			//// DDD in XYZ verkeerd om -> rotate

			float pi = (float) Math.PI;

			// Every vertex is turned by yaw 0, pitch π and roll −π/2 before the mesh is built.
			Matrix m = Matrix.RotationYawPitchRoll(0.0f, pi, -pi/2);

			for (i=0; i<pt.Length; i++)
			{
				Vector3 v1 = new Vector3(pt[i].X, pt[i].Y, pt[i].Z);
				Vector3 v2 = Vector3.TransformCoordinate(v1, m);
				pt[i].X = v2.X;
				pt[i].Y = v2.Y;
				pt[i].Z = v2.Z;
			};

			// Position plus one texture coordinate per vertex; XOR of these two distinct flags
			// equals OR.
			_mesh = new Mesh (_cFaces, _c3DPoints, MeshFlags.Managed, VertexFormats.Position ^ VertexFormats.Texture1, _device);

			int [] attrs = _mesh.LockAttributeBufferArray(LockFlags.None); //Generates an array containing the attribute information stored in the attribute buffer. 
			int iTotal = indices.Length;
			short h;
			// Reversing the whole index array flips each triangle's winding and also reverses face
			// order. With two faces, [a b c d e f] becomes [f e d c b a], so new face 0 is old
			// face 1 reversed. The attributes below are written in reverse to stay aligned.
			for (i=0; i<iTotal/2; i++)									// to reverse clockwise order
			{
				h = indices[i];
				indices[i] = indices[iTotal-1-i];
				indices[iTotal-1-i] = h;
			};
		
			for (i=0; i<_cFaces; i++)
				attrs[_cFaces-1 - i] = ddddata[i].subset;					// to reverse the faces, only then the holes in the mesh are correctly patched

			_mesh.UnlockAttributeBuffer(attrs);
			_mesh.VertexBuffer.SetData(pt, 0, LockFlags.None);
			_mesh.IndexBuffer.SetData(indices, 0, LockFlags.None);
			// Clones with a normal added to the vertex format, computes normals, and disposes the
			// normal-less mesh.
			Mesh mesh2 = _mesh.Clone(_mesh.Options.Value, _mesh.VertexFormat | VertexFormats.Normal, _device);
			mesh2.ComputeNormals();
			_mesh.Dispose();
			_mesh = mesh2;
		}

		void LoadMeshDDD()
		{
			// The reader is closed even if parsing throws. The header must be read before the
			// data, from the same reader.
			using (StreamReader r1 = new StreamReader (_meshFilePath))
			{
				ReadHeaderDDD(r1);
				ReadDataDDD(r1);
			}
		}


        void LoadMeshX()
        {

            //load mesh from file
            ExtendedMaterial[] meshMaterials;

			// Loads the geometry and its extended materials; a texture file name may be null or
			// empty.
			_mesh = Mesh.FromFile(
                _meshFilePath,
                MeshFlags.Managed,
                _device,
                out meshMaterials);
            // A file with no materials gets one plain one, so its mesh is drawn white and
            // untextured.
            if (meshMaterials == null || meshMaterials.Length == 0)
                meshMaterials = new ExtendedMaterial[1];
            // Every slot gets the white material, so diffuse colours stored in the file are not
            // used.
            if (meshMaterials != null && meshMaterials.Length > 0)
            {
                // We need to extract the material properties and texture names
                _meshMaterials = new Material[meshMaterials.Length];
                _meshTextures = new Texture[meshMaterials.Length];

                for (int i = 0; i < meshMaterials.Length; i++)
                {
                      _meshMaterials[i] = whiteMaterial;

                    // Create the texture if applicable
                    if ((meshMaterials[i].TextureFilename != null) && (meshMaterials[i].TextureFilename != string.Empty))
                    {
                        // We have a texture, try to load it
                        // Here we resolve the texture name to a full pathname
                        // so that we can full qualified texture names in the x file
                        string directory = System.IO.Path.GetDirectoryName(_meshFilePath);
                        // Texture names are resolved relative to the folder of the X file.
                        string fullTextureFilename = System.IO.Path.Combine(directory, meshMaterials[i].TextureFilename);

                        //load texture from file and map to material
                        _meshTextures[i] = TextureLoader.FromFile(_device, fullTextureFilename);
                    }
                }

                // Need to check if the mesh has normals or not
                if ((_mesh.VertexFormat & VertexFormats.Normal) == 0)
                {
                    // Need to add space for normals to the vertex format
				    Mesh tempMesh = _mesh.Clone(_mesh.Options.Value, _mesh.VertexFormat | VertexFormats.Normal, _device);
				    tempMesh.ComputeNormals();

                    // Update the mesh with normal information

                    //discard old mesh
                    _mesh.Dispose();
                    _mesh = tempMesh;
                }
            }

        }//LoadMeshX

        #endregion //Load Routines


 

#endregion

        #region IRenderable Members

        /// <summary>
        /// Saves the device's world transform and restores it before returning, so drawing that
        /// follows is not shifted.
        /// </summary>
        public override void Render(DrawArgs drawArgs)
        {
            Matrix currentWorldTransform = _device.Transform.World;


            #region Create Lighting
            Caps deviceCaps = _device.DeviceCaps;

            //check if we have a two sided light
            if (deviceCaps.VertexProcessingCaps.SupportsDirectionalLights)
            {
                //is two sided light, or one?
                if (_device.DeviceCaps.MaxActiveLights > 1)
                {
                    // Two directional lights are set only if the device supports directional
                    // lights and more than one active light. Without directional support, only
                    // white ambient light is set.
                    _device.RenderState.Lighting = true;
                    _device.RenderState.ZBufferEnable = true;

                    _device.Lights[0].Type = LightType.Directional;
                    _device.Lights[0].Diffuse = System.Drawing.Color.White;
                    _device.Lights[0].Direction = new Vector3(1, -1, -1);
                    _device.Lights[0].Enabled = true;
                    _device.Lights[0].Update();

                    _device.Lights[1].Type = LightType.Directional;
                    _device.Lights[1].Diffuse = System.Drawing.Color.FromArgb(0x80, 0x80, 0x80);
                    _device.Lights[1].Direction = new Vector3(0.5f, -0.33f, 0.66f);
                    _device.Lights[1].Enabled = true;
                    _device.Lights[1].Update();
                }
            }
            else
            {
                //only use ambient lighting 
                _device.RenderState.Ambient = Color.White;
            }

            #endregion

            // DirectX multiplies row vectors, so these steps apply in writing order: scale,
            // attitude plus offsets, lay the model horizontal, push out along Z to the radius,
            // tilt by the colatitude about Y, then turn by longitude about Z. At latitude 39 the
            // tilt is 51°.
            _device.Transform.World = Matrix.Identity;

            //scale object to size
            _device.Transform.World *= Matrix.Scaling(_scaleFactor, _scaleFactor, _scaleFactor);

            //translate object to recorded position
            _device.Transform.World *= Matrix.RotationYawPitchRoll(
                (_yaw + _yawoffset),
                (_pitch + _pitchoffset),
                (_roll + _rolloffset));

            //translate object to horizontal
            _device.Transform.World *= Matrix.RotationYawPitchRoll(-(float)(Math.PI / 2), 0, (float)(Math.PI / 2));

            //change elevation to altitiude
            _device.Transform.World *= Matrix.Translation(0, 0, (float)_layerRadius);

            //latitude
            _device.Transform.World *= Matrix.RotationY((float)MathEngine.DegreesToRadians(90 - (_lat)));

            //longitude
            _device.Transform.World *= Matrix.RotationZ((float)MathEngine.DegreesToRadians(_lon));


            //loop for each material loaded in mesh (usually only one texture)
            for (int i = 0; i < _meshMaterials.Length; i++)
            {
                //apply material
                _device.Material = _meshMaterials[i];

                //apply texture to current material, none for an untextured subset
                _device.SetTexture(0, _meshTextures[i]);

                //draw mesh subset
                _mesh.DrawSubset(i);
            }

            // Saves stage 0's colour operation to restore later, then switches to Add,
            // coloured-position vertices and no lighting for the line.
            TextureOperation cOp = drawArgs.device.TextureState[0].ColorOperation;
            drawArgs.device.TextureState[0].ColorOperation = TextureOperation.Add;
            _device.VertexFormat = (VertexFormats.Diffuse ^ VertexFormats.Position);
            _device.RenderState.Lighting = false;
            _device.Transform.World = currentWorldTransform;

            // This transform applies the wind rotation about Z first, then latitude and longitude.
            // Wind from 0° gives a rotation of −90°.
            Matrix m = Matrix.RotationY((float)MathEngine.DegreesToRadians(90 - _lat));
            m = Matrix.Multiply(m,Matrix.RotationZ((float)MathEngine.DegreesToRadians(_lon)));
            m = Matrix.Multiply(Matrix.RotationZ((float)(((-windDirectionDegrees - 90) * Math.PI / 180))), m);

            // translate arrow to glider position
            _device.Transform.World = Matrix.Multiply(Matrix.Translation(0, 0, (float)_layerRadius), m);

			if (Form1.wpConfig.Glider.DrawGroundTrace)
			{
				Line line = new Line(_device);

				lineToGround[0].X = 0;
				lineToGround[0].Y = 0;
				lineToGround[0].Z = 0;

				// The ground line runs from the glider, the origin of the current transform,
				// straight down to the ground.
				lineToGround[1].X = 0;
				lineToGround[1].Y = 0;
				// The endpoint's Z is the equatorial radius minus the layer radius, negative above
				// zero altitude. At 2000 m with exaggeration 1, it is −2000, which lands on the
				// equatorial radius.
				lineToGround[1].Z = (float)(_parentWorld.EquatorialRadius - _layerRadius);

				_device.DrawUserPrimitives(PrimitiveType.LineList, 1, lineToGround);
				line.Dispose();
			};

            // Restore the settings as set by WorldWind
			drawArgs.device.TextureState[0].ColorOperation = cOp;
            _device.Transform.World = currentWorldTransform;
            // Uses the Cartesian position from the last SetPosition, not the transform built
            // above.
            v3screenPos = drawArgs.WorldCamera.Project(v3XYZ);

            // Subtracting 15 centres the 30-pixel square: a projected x of 400 spans 385 to 415.
            ptScreenPos.X = (int)v3screenPos.X - 15;
            ptScreenPos.Y = (int)v3screenPos.Y - 15;
            rectGlider.Location = ptScreenPos;
            rectGlider.Width = 30;
            rectGlider.Height = 30;
            // Leaves clockwise culling and lighting off set on the device after the model is
            // drawn.
            _device.RenderState.CullMode = Cull.Clockwise;
            _device.RenderState.Lighting = false;
        }//Render
        #endregion

		#region IDisposable Members

        /// <summary>
        /// Releases the mesh and every texture that was created; slot 0 of a DDD model has none.
        /// </summary>
        public override void Dispose()
        {
            if (_mesh != null)
                _mesh.Dispose();
            if (_meshTextures != null)
                foreach (Texture t in _meshTextures)
                    if (t != null) t.Dispose();
        }

		#endregion

		#region IRenderable Members

        /// <summary>
        /// Selection is not handled here; returning false reports no action taken.
        /// </summary>
        public override bool PerformSelectionAction(DrawArgs drawArgs)
        {
            return false;
        }


        /// <summary>
        /// Lazy initialization: the first Update calls Initialize, and later calls do nothing.
        /// </summary>
        public override void Update(DrawArgs drawArgs)
        {
            if (this.isInitialized == false)
            {
                this.Initialize(drawArgs);
            }
        }
        /// <summary>
        /// Only stores the values; the next Render uses the direction.
        /// </summary>
        internal void SetWind(short WindDirectionDegrees, float WindSpeedKmh)
        {
            windDirectionDegrees = WindDirectionDegrees;
            windSpeedKmh = WindSpeedKmh;
        }
        #endregion
    }
}
