/*
 * Extends idG with a multiplier i, starting at 1, which C, R and Q either scale by DT(other) or
 * leave while calling DS(other); ToString passes i to ikA.
 */
using System;namespace syleto{internal sealed class idQ:idG{internal int i=1;internal
idQ(){}internal idQ(int value):base(value){}internal void C(idQ other){bool differs=i!=other.i;if(!differs){DS(other);}
else{i*=DT(other);}}internal void R(idG other){bool negative=i!=1;if(!negative){DS(other);}else{i*=DT(other);}}
/// <summary>
/// Q swaps C's branches: equal i values multiply i by DT(other), and differing ones call DS(other).
/// </summary>
internal void Q(idQ other){bool differs=i!=other.i;if(!differs){i*=DT(other);}else{DS(other);}}public override
string ToString(){ikA text=new ikA((idG)this,i);string result=text.ToString();return result;}}}
