// The 360° viewer of ImageViewer (EquirectangularClientService), on npm three (copied into lib/three): the panorama
// on the inside of a sphere around the camera, drag to look around, wheel to zoom; calls back OnFirstFrameRendered.
// loadPointCloud / unloadPointCloud: the host of the 360 module's point cloud, which is not rebuilt here (a renderer):
// a plain stand-in, an empty 3D view with the same controls.
import * as THREE from '../../lib/three/three.module.js';

const c_Assembly = 'Renrenex.Components.ImageViewer';
const c_ImageContainer = 'equirectangular-container';
const m_Views = new Map();

function mount(containerId) {
    const l_Container = document.getElementById(containerId);
    const l_Renderer = new THREE.WebGLRenderer({ antialias: true });
    const l_View = { container: l_Container, renderer: l_Renderer, scene: new THREE.Scene(), camera: new THREE.PerspectiveCamera(75, 1, 0.1, 1100), lon: 0, lat: 0 };
    const l_Canvas = l_Renderer.domElement;
    let l_Drag = null;
    l_Canvas.addEventListener('pointerdown', fun => {
        l_Drag = { x: fun.clientX, y: fun.clientY, lon: l_View.lon, lat: l_View.lat };
        l_Canvas.setPointerCapture(fun.pointerId);
    });
    l_Canvas.addEventListener('pointermove', fun => {
        if (!l_Drag) return;
        const l_DegreesPerPixel = l_View.camera.fov / l_Container.clientHeight;
        l_View.lon = l_Drag.lon - (fun.clientX - l_Drag.x) * l_DegreesPerPixel;
        l_View.lat = THREE.MathUtils.clamp(l_Drag.lat + (fun.clientY - l_Drag.y) * l_DegreesPerPixel, -85, 85);
        render(l_View);
    });
    l_Canvas.addEventListener('pointerup', () => { l_Drag = null; });
    l_Canvas.addEventListener('wheel', fun => { fun.preventDefault(); zoom(l_View, fun.deltaY); }, { passive: false });
    l_View.resizeObserver = new ResizeObserver(() => render(l_View));
    l_View.resizeObserver.observe(l_Container);
    l_Container.appendChild(l_Canvas);
    m_Views.set(containerId, l_View);
    return l_View;
}

function unmount(containerId) {
    const l_View = m_Views.get(containerId);
    if (!l_View) return;
    m_Views.delete(containerId);
    l_View.resizeObserver.disconnect();
    l_View.scene.traverse(fun => { fun.geometry?.dispose(); fun.material?.map?.dispose(); fun.material?.dispose(); });
    l_View.renderer.dispose();
    l_View.renderer.domElement.remove();
}

function render(view) {
    const l_Width = view.container.clientWidth, l_Height = view.container.clientHeight;
    if (!l_Width || !l_Height) return;
    view.renderer.setSize(l_Width, l_Height);
    view.camera.aspect = l_Width / l_Height;
    view.camera.updateProjectionMatrix();
    const l_Phi = THREE.MathUtils.degToRad(90 - view.lat), l_Theta = THREE.MathUtils.degToRad(view.lon);
    view.camera.lookAt(Math.sin(l_Phi) * Math.cos(l_Theta), Math.cos(l_Phi), Math.sin(l_Phi) * Math.sin(l_Theta));
    view.renderer.render(view.scene, view.camera);
}

function zoom(view, delta) {
    view.camera.fov = THREE.MathUtils.clamp(view.camera.fov + delta * 0.05, 30, 100);
    render(view);
}

export async function loadImage(url) {
    unloadImage();
    const l_View = mount(c_ImageContainer);
    const l_Texture = await new THREE.TextureLoader().loadAsync(url);
    if (m_Views.get(c_ImageContainer) !== l_View) {
        l_Texture.dispose();
        return;
    }
    l_Texture.colorSpace = THREE.SRGBColorSpace;
    const l_Sphere = new THREE.SphereGeometry(500, 60, 40);
    l_Sphere.scale(-1, 1, 1);
    l_View.scene.add(new THREE.Mesh(l_Sphere, new THREE.MeshBasicMaterial({ map: l_Texture })));
    render(l_View);
    await DotNet.invokeMethodAsync(c_Assembly, 'OnFirstFrameRendered');
}

export function unloadImage() {
    unmount(c_ImageContainer);
}

export function Zoom(delta) {
    const l_View = m_Views.get(c_ImageContainer);
    if (l_View) zoom(l_View, delta);
}

export function loadPointCloud(containerId) {
    render(mount(containerId));
}

export function unloadPointCloud(containerId) {
    unmount(containerId);
}
