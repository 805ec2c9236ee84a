namespace Taskulon5000
{
	using System;
	using System.Text;
	
	public class Key
	{
		private	const int	MULTIPLIERL	=	69				;
		private const int	MULTIPLIERS	=	31				;
		private string	_string;
		
		public Key()
		{
		}
		
		internal string String
		{
			get { return _string;        }
			set	{ _string = value;       }
		}
		
		internal int Encrypt()
		{
			Byte[] eb		=	System.Text.Encoding.ASCII.GetBytes(_string);
			
			int regInt		=	0;
			int checkVal	=	1;
			for(int i=0; i<eb.Length; i++)
			{
				 if(i==0)
					regInt	=	0;
				 else if(i==1)
				 {
					if(eb[0]<=90)
						checkVal	=	eb[0]*MULTIPLIERS+eb[1];
					else
						checkVal	=	eb[0]*MULTIPLIERL+eb[1];

					regInt		=	checkVal;						
				 }
				 else
					regInt+=checkVal+eb[i];
			}
			return regInt;
		}
		
		internal string Decrypt()
		{
			return "";
		}
		
		internal string regCode()
		{
			string code	=	"";
			int codeInt	=	Encrypt();
			
			if(codeInt>0)
			{
				for(int i=1; i<=24; i++)
				{ 
					int tmpVal	=	(int)(codeInt%(i+10+1));
				
					if(tmpVal>9)
						tmpVal	=	tmpVal-9+65;
				
					if((tmpVal>=65)&&(tmpVal!=79))
						code	+=	((char)tmpVal).ToString();
					else if((tmpVal>=65)&&(tmpVal==79))
						code	+=	'Z';
					else if(tmpVal!=0)
						code	+=	tmpVal.ToString();
					else if(tmpVal==0)
						code	+=	'L';
				
					if((i%4==0)&&(i!=24))
						code	+=	("-");
				}
			}
			return code;
		}
	}
}
