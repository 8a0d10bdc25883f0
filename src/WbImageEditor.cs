/*
 * Resizes a texture with bilinear filtering and writes textures to disk as PNG. resizeTexture
 * reads from an instantiated copy of the source and sets each target pixel from a blend of its
 * four nearest source pixels, applying the result once at the end. saveTexture2DToDisk encodes the
 * image and writes the bytes in one call.
 */
using UnityEngine;

class WbImageEditor {
	
	public static Texture2D resizeTexture(Texture2D tex, int width, int height){
        Texture2D result = new Texture2D(width, height);
        Texture2D texToResize = (Texture2D) GameObject.Instantiate(tex, Vector3.zero, Quaternion.identity);
        
        float fpixelX, fpixelY, fracposX, fracposY, invfracposX, invfracposY;
        int ipixelX, ipixelY, ipixelXplus, ipixelYplus;
        
        Color col1 = new Color();
        Color col2 = new Color();
        Color col3 = new Color();
        Color col4 = new Color();
        
        float r,g,b,a;
        float bb_b, bt_b, cc_b, r_b;
        float bb_g, bt_g, cc_g, r_g;
        float bb_r, bt_r, cc_r, r_r;
        float bb_a, bt_a, cc_a, r_a;
        
        
        // Ratios map target pixels back to source coordinates, e.g. 50 to 100 wide gives 0.5, so
        // target i = 3 reads source x 1.5.
        float xratio = (float)texToResize.width/width;
        float yratio = (float)texToResize.height/height;
        
        
        for (int i = 0; i < width; i++)
        {           
            for (int j = 0; j < height; j++)
            {                    
                ipixelX = (int)(i * xratio);
                ipixelY = (int)(j * yratio);
                
                ipixelXplus = ipixelX + 1;
                // At the last row or column the neighbour index stays on the edge pixel instead of
                // leaving the texture.
                if(ipixelXplus >= texToResize.width)
                    ipixelXplus = ipixelX;
                ipixelYplus = ipixelY + 1;
                if(ipixelYplus >= texToResize.height)
                    ipixelYplus = ipixelY;
                
                // The fractional part weights the two neighbours: for x 1.5, pixels 1 and 2 each
                // contribute half.
                fracposX = i * xratio - ipixelX;
                fracposY = j * yratio - ipixelY;
                invfracposX = 1 - fracposX;
                invfracposY = 1 - fracposY;
                
                
                col1 = texToResize.GetPixel(ipixelX, ipixelY);
                col2 = texToResize.GetPixel(ipixelXplus, ipixelY);                           
                col3 = texToResize.GetPixel(ipixelX, ipixelYplus);
                col4 = texToResize.GetPixel(ipixelXplus, ipixelYplus);            
                
                
                
                // Each channel blends the lower pair and the upper pair horizontally, then blends
                // those two results vertically.
                bb_b = invfracposX * col1.b + fracposX * col2.b;
                bt_b = invfracposX * col3.b + fracposX * col4.b;
                cc_b = invfracposY * bb_b + fracposY * bt_b;
                
                bb_g = invfracposX * col1.g + fracposX * col2.g;
                bt_g = invfracposX * col3.g + fracposX * col4.g;
                cc_g = invfracposY * bb_g + fracposY * bt_g;
                
                bb_r = invfracposX * col1.r + fracposX * col2.r;
                bt_r = invfracposX * col3.r + fracposX * col4.r;
                cc_r = invfracposY * bb_r + fracposY * bt_r;
                
                bb_a = invfracposX * col1.a + fracposX * col2.a;
                bt_a = invfracposX * col3.a + fracposX * col4.a;
                cc_a = invfracposY * bb_a + fracposY * bt_a;
                
                b = cc_b; 
                g = cc_g; 
                r = cc_r; 
                a = cc_a; 
                
                
                result.SetPixel(i,j,new Color(r,g,b,a));
                
                
                
            }
        }
        
        // SetPixel changes stay in memory until Apply uploads them, once for the whole image.
        result.Apply();
        return result;
        
    }
	
	public static void saveTexture2DToDisk(Texture2D image, string filepath){
		byte[] binaryData = image.EncodeToPNG();
		// FileMode.Create replaces any existing file at filepath; closing the writer also closes
		// the stream.
		System.IO.FileStream file = new System.IO.FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
		writer.Write(binaryData);
		writer.Close();
	}
}
