/*
 * Marks the world items that play the world's music (gramophone, stereos). The world's music stops
 * when the last of them is broken.
 */
public interface IMusicPlayer
{
}
